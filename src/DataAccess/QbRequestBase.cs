/*
 * Builds XML add, modify, query and get requests from a subclass's field table, sends them, checks
 * the reply status and loads the returned object back into the same fields. Each Send method runs
 * BuildRequest or a get string through SendRequest, which calls ExtractReturnedObject, then
 * ResetRequest, then ProcessResponse and ParseResponse, so parsed values land in freshly cleared
 * state. Reply tags that no field consumes are kept in FieldNames/FieldValues, and DataExt entries
 * are kept in DataExtNames/DataExtValues. The SP override routes named configuration settings to
 * field reads and writes, XPath navigation over ResponseDocument, export and import in the
 * AcctSync-Export format, and custom fields. ResponseDocument keeps the last checked reply, so
 * query results are read through the xpath settings rather than through fields.
 */
using System;

namespace DataAccess
{
	internal abstract class QbRequestBase : QbMessageBase
	{
		/// <summary>
		/// Returned object of the last add, modify or get, or the text given to LoadResponse; a
		/// query leaves it empty.
		/// </summary>
		public string LastResponse;
		/// <summary>
		/// Name/value pairs read at the AcctSync-Export element during the last import, served by
		/// "import-" config reads.
		/// </summary>
		private ObjectList importTagNames;
		private ObjectList importTagValues;
		/// <summary>
		/// Reply tags that matched no field and are not line or DataExt tags; they are written back
		/// as raw elements in export builds (flags 7 and 8).
		/// </summary>
		protected internal ObjectList FieldNames;
		protected internal ObjectList FieldValues;
		/// <summary>
		/// Stay null until a response is parsed, so GetCustomField guards against null.
		/// </summary>
		public ObjectList DataExtNames;
		public ObjectList DataExtValues;
		/// <summary>
		/// Fragments registered by "appendafter:" settings, emitted right after the field whose
		/// UW() tag matches; cleared by every ResetRequest.
		/// </summary>
		private ObjectList appendAfterNames;
		private ObjectList appendAfterValues;
		/// <summary>
		/// Only the first FieldCount slots are scanned, and slots may be null.
		/// </summary>
		protected internal QbField[] Fields;
		protected internal int FieldCount;

		internal abstract string EntityName();

		internal abstract string GetOpenTag();

		internal abstract string GetCloseTag();

		internal abstract string QueryOpenTag();

		internal abstract string QueryCloseTag();

		protected internal abstract void ClearFieldState();

		/// <summary>
		/// For EntityName "Customer" this returns "&lt;CustomerAddRq&gt;&lt;CustomerAdd&gt;"; the
		/// Mod helpers follow the same pattern.
		/// </summary>
		internal string AddOpenTags()
		{
			return "<" + this.EntityName() + "AddRq><" + this.EntityName() + "Add>";
		}

		internal string AddCloseTags()
		{
			return "</" + this.EntityName() + "Add></" + this.EntityName() + "AddRq>";
		}

		internal string ModOpenTags()
		{
			return "<" + this.EntityName() + "ModRq><" + this.EntityName() + "Mod>";
		}

		internal string ModCloseTags()
		{
			return "</" + this.EntityName() + "Mod></" + this.EntityName() + "ModRq>";
		}

		public bool IsExtendedRegion()
		{
			// True when base.i starts with CA, OZ, AU or UK; IsUkOrAustralia is the same test
			// without CA.
			return base.i.StartsWith("CA") || base.i.StartsWith("OZ") || base.i.StartsWith("AU") || base.i.StartsWith("UK");
		}

		public bool IsUkOrAustralia()
		{
			return base.i.StartsWith("OZ") || base.i.StartsWith("AU") || base.i.StartsWith("UK");
		}

		public bool IsQueryAllMode()
		{
			return this.queryAllMode;
		}

		public QbXmlDocument ResponseDocument = new QbXmlDocument();
		protected internal bool IsFullRequest = false;
		private bool queryAllMode = false;
		private bool importingAcctSync = false;
		private string senderName = "";
		private string senderAddress = "";
		private bool forceLineItemUpdate = true;

		/// <summary>
		/// DataExtNames and DataExtValues are left null here.
		/// </summary>
		internal QbRequestBase(object parent) : base(parent)
		{
			this.LastResponse = "";
			this.importTagNames = new ObjectList();
			this.importTagValues = new ObjectList();
			this.FieldNames = new ObjectList();
			this.FieldValues = new ObjectList();
			this.appendAfterNames = new ObjectList();
			this.appendAfterValues = new ObjectList();
			this.ResponseDocument.UZ();
		}

		/// <summary>
		/// Tries the exact name first and reports a normal kind. Otherwise a trailing "Name" or
		/// "Id" is cut off, the shorter name is looked up, and the kind is recorded so callers go
		/// through the special-field accessors. For example, "CustomerId" with no field of that
		/// name looks up "Customer" with kind Id. A miss keeps the -100 sentinel from
		/// FindFieldIndex, which callers test with &gt;= 0.
		/// </summary>
		private FieldLookup ResolveField(string cname)
		{
			int i = this.FindFieldIndex(cname);
			if (i >= 0)
			{
				return new FieldLookup(i, FieldKindNormal);
			}
			int fieldType = FieldKindNormal;
			if (cname.EndsWith("Name"))
			{
				fieldType = FieldKindName;
				i = this.FindFieldIndex(StringUtil.Substring(cname, 0, cname.Length - 4));
			}
			else if (cname.EndsWith("Id"))
			{
				fieldType = FieldKindId;
				i = this.FindFieldIndex(StringUtil.Substring(cname, 0, cname.Length - 2));
			}
			return new FieldLookup(i, fieldType);
		}

		protected internal int FindFieldIndex(string name)
		{
			// Linear scan using StringUtil.Ue on each field's HN() name, passing over null slots;
			// returns -100 rather than -1 when nothing matches.
			int i = 0;
			int result;
			while (i < this.FieldCount)
			{
				if (this.Fields[i] != null && StringUtil.EqualsIgnoreCase(this.Fields[i].HN(), name))
				{
					result = i;
					return result;
				}
				i++;
			}
			result = -100;
			return result;
		}

		/// <summary>
		/// Returns the first exact, case-sensitive match among the first tagCount entries, or -1.
		/// </summary>
		protected internal int IndexOfName(string[] qb_tagList, string rss_tag, int tagCount)
		{
			int result = -1;
			for (int i = 0; i < tagCount; i++)
			{
				if (qb_tagList[i].Equals(rss_tag))
				{
					result = i;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Finds the reply tag for this field's UW() tag and hands it the value. When checkRO is
		/// set and obj.UB() is false, UP(true) is also called. The returned index lets
		/// ParseResponse mark the tag as consumed.
		/// </summary>
		protected internal int ApplyFieldValue(QbField obj, string[] tags, string[] vals, int cOffset, bool checkRO)
		{
			int num = this.IndexOfName(tags, obj.UW(), cOffset);
			if (num != -1)
			{
				obj.UM(vals[num]);
				if (checkRO && !obj.UB())
				{
					obj.UP(true);
				}
			}
			return num;
		}

		/// <summary>
		/// Concatenates each field's fragment in table order. Flags used in this class are 0 add, 1
		/// modify, 3 get, 5 query, and 7 or 8 export with or without a set Id field. Fields are
		/// skipped when null or excluded by the base.Ux() test against HU()/HK().
		/// </summary>
		protected internal virtual string BuildBody(int flags)
		{
			string text = "";
			bool flag = false;
			this.OnBeforeBuild(flags);
			for (int i = 0; i < this.FieldCount; i++)
			{
				if (this.Fields[i] != null && (!base.Ux() || !this.Fields[i].HU()) && (base.Ux() || !this.Fields[i].HK()))
				{
					// Status 3 defers to the ThrowSpecialUsage hook, which throws in this class.
					// Status 2 suppresses output, and status 0 on a field whose UB() is false is
					// an error.
					int num = this.Fields[i].UB(flags);
					// Remembers that the status came from the special-usage hook, so the 201
					// message can say the field is required in this context.
					flag = (num == 3);
					if (flag)
					{
						num = this.ThrowSpecialUsage(i, flags);
					}
					if (num == 2 && this.Fields[i].UY() && flags == 1)
					{
						this.SY(801, "User-set value of " + this.Fields[i].HN() + ": " + this.Fields[i].Ux() + " cannot be set for this operation. Ignoring.");
					}
					if (num == 0 && !this.Fields[i].UB() && flag)
					{
						throw new QbException(201, "Field " + this.Fields[i].HN() + " is required in this context.");
					}
					if (num == 0 && !this.Fields[i].UB())
					{
						throw new QbException(201, "Required field " + this.Fields[i].HN() + " not specified.");
					}
					if (num != 2 && this.Fields[i].UW(flags))
					{
						text += this.Fields[i].HH(flags);
					}
					// Appended even when the field itself produced no fragment.
					int num2 = this.appendAfterNames.IndexOf(this.Fields[i].UW());
					if (num2 != -1)
					{
						text = text + this.appendAfterValues.Get(num2);
					}
				}
			}
			// Only export builds write back the leftover reply tags kept from the last parse.
			if (flags == 7 || flags == 8)
			{
				for (int j = 0; j < this.FieldNames.Size(); j++)
				{
					text = text + "<" + this.FieldNames.Get(j) + ">";
					text = text + this.FieldValues.Get(j);
					text = text + "</" + this.FieldNames.Get(j) + ">";
				}
			}
			return text;
		}

		protected internal virtual string BuildRequest(int flags, string input_tag, string ret_tag)
		{
			return base.UB() + input_tag + this.BuildBody(flags) + ret_tag + base.UM();
		}

		/// <summary>
		/// True only when a field named exactly "Id" exists and its UB() is true; this picks export
		/// flag 7 over 8.
		/// </summary>
		private bool HasIdField()
		{
			int i = 0;
			bool result;
			while (i < this.FieldCount)
			{
				if (this.Fields[i] != null && this.Fields[i].HN().Equals("Id"))
				{
					if (this.Fields[i].UB())
					{
						result = true;
						return result;
					}
				}
				i++;
			}
			result = false;
			return result;
		}

		public virtual string BuildExportXml()
		{
			return this.BuildAcctSyncExport();
		}

		/// <summary>
		/// queryAllMode is set only while the body is built, so subclass hooks can read it through
		/// IsQueryAllMode. The checksum in MIC covers only the sender elements plus the entity
		/// element, not the XML header or the wrapper. With senderName "A", the checked text is
		/// "&lt;SenderName&gt;A&lt;/SenderName&gt;&lt;Customer&gt;...&lt;/Customer&gt;".
		/// </summary>
		public virtual string BuildAcctSyncExport()
		{
			this.queryAllMode = true;
			string text = this.BuildBody(this.HasIdField() ? 7 : 8);
			this.queryAllMode = false;
			string text2 = "<" + this.EntityName() + ">";
			string text3 = "</" + this.EntityName() + ">";
			string text4 = "";
			// Sender elements are written only when non-empty.
			if (!this.senderName.Equals(""))
			{
				text4 = text4 + "<SenderName>" + this.senderName + "</SenderName>";
			}
			if (!this.senderAddress.Equals(""))
			{
				text4 = text4 + "<SenderAddress>" + this.senderAddress + "</SenderAddress>";
			}
			text4 = text4 + text2 + text + text3;
			int num = XmlChecksum.Uo(text4);
			string text5 = "<?xml version=\"1.0\" ?>";
			text5 = text5 + "<AcctSync-Export Version=\"" + QbMessageBase.L;
			text5 = text5 + "\" MIC=\"" + num + "\">";
			text5 += text4;
			text5 += "</AcctSync-Export>";
			return text5;
		}

		public void ThrowNoHttpContext()
		{
			this.BuildAcctSyncExport();
			throw new QbException(862, "There is no HTTP context.");
		}

		protected internal virtual bool IsEntityName(string qbTag)
		{
			return qbTag.Equals(this.EntityName());
		}

		public virtual void ImportAcctSync(string qbxml)
		{
			this.ParseAcctSyncImport(qbxml);
		}

		/// <summary>
		/// Starts from empty import lists, reads the pairs at the AcctSync-Export element, then
		/// walks its children. SenderName and SenderAddress are stored, exactly one entity element
		/// is loaded through ProcessResponse in import mode, and any other element fails with 500.
		/// A second entity element also fails, after the first has already been loaded into the
		/// fields.
		/// </summary>
		public virtual void ParseAcctSyncImport(string qbxml)
		{
			try
			{
				this.importTagNames = new ObjectList();
				this.importTagValues = new ObjectList();
				QbXmlDocument xNode = new QbXmlDocument();
				xNode.UZ();
				xNode.HW(true);
				xNode.HG(qbxml);
				xNode.HD("/AcctSync-Export");
				for (int i = 0; i < xNode.HH(); i++)
				{
					this.importTagNames.Add(xNode.HN(i));
					this.importTagValues.Add(xNode.HJ(i));
				}
				ObjectList children = xNode.HN();
				int num4 = 0;
				for (int j = 0; j < children.Size(); j++)
				{
					QbNode node = (QbNode)children.Get(j);
					string name = node.Ka();
					if (name.Equals("SenderName"))
					{
						this.senderName = node.Ke();
					}
					else if (name.Equals("SenderAddress"))
					{
						// Unlike SenderName, this takes xNode.HJ(node) rather than the node's Ke()
						// text.
						this.senderAddress = xNode.HJ(node);
					}
					else
					{
						if (!this.IsEntityName(name))
						{
							throw new QbException(500, "Import: Unrecognized element " + name + ".");
						}
						num4++;
						if (num4 > 1)
						{
							throw new QbException(500, "Can't import multiple objects at once.");
						}
						string qbxml2 = xNode.HN(node);
						this.importingAcctSync = true;
						this.ProcessResponse(qbxml2, true);
						this.importingAcctSync = false;
					}
				}
			}
			catch (QbParseException ex)
			{
				// The flag is cleared before rethrowing. QbException instances pass through
				// unchanged, and other parse errors become code 500.
				this.importingAcctSync = false;
				if (ex is QbException)
				{
					throw;
				}
				throw new QbException(500, "Invalid data for import.");
			}
		}

		/// <summary>
		/// Substring tests, so a tag like "InvoiceLineRet" is ignored too; only DataExtRet needs an
		/// exact match.
		/// </summary>
		private bool IsIgnoredImportTag(string qb_tag)
		{
			if (qb_tag.IndexOf("LineRet") != -1)
			{
				return true;
			}
			if (qb_tag.IndexOf("LineGroupRet") != -1)
			{
				return true;
			}
			if (qb_tag.Equals("DataExtRet"))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads only the first DataExtName and DataExtValue in the fragment. The +13 and +14
		/// offsets are the lengths of "&lt;DataExtName&gt;" and "&lt;DataExtValue&gt;", so each
		/// slice starts just after its opening tag. Both closing tags must follow, or the method
		/// throws 901. The lists must already exist, which ParseResponse ensures.
		/// </summary>
		public void AddDataExt(string qb_qbxml)
		{
			int num = qb_qbxml.IndexOf("<DataExtName>");
			int num2 = -1;
			if (num != -1)
			{
				num2 = qb_qbxml.IndexOf("</DataExtName>", num);
			}
			int num3 = qb_qbxml.IndexOf("<DataExtValue>");
			int num4 = -1;
			if (num3 != -1)
			{
				num4 = qb_qbxml.IndexOf("</DataExtValue>", num3);
			}
			if (num2 != -1 && num4 != -1)
			{
				string obj = QbXmlDocument.HH(StringUtil.Substring(qb_qbxml, num + 13, num2));
				string text = QbXmlDocument.HH(StringUtil.Substring(qb_qbxml, num3 + 14, num4));
				this.DataExtNames.Add(obj);
				this.DataExtValues.Add(text);
				return;
			}
			throw new QbException(901, "Error in XML Parser: No elements available.");
		}

		/// <summary>
		/// Works on the first element below the root. Each child's name and value are gathered into
		/// parallel arrays: leaf children give Ke(), and others give node.HJ(child).
		/// </summary>
		protected internal void ParseResponse(QbXmlDocument node, bool importMode)
		{
			node.HD("/[1]");
			ObjectList children = node.HN();
			int num = children.Size();
			string[] array = new string[num];
			string[] array2 = new string[num];
			int i = 0;
			while (i < num)
			{
				QbNode child = (QbNode)children.Get(i);
				array[i] = child.Ka();
				if (child.Kc() == 0)
				{
					array2[i] = child.Ke();
				}
				else
				{
					array2[i] = node.HJ(child);
				}
				i++;
			}
			bool[] array3 = new bool[num];
			// All four lists are rebuilt, so each parse replaces the previous leftovers and custom
			// fields.
			this.FieldNames = new ObjectList();
			this.FieldValues = new ObjectList();
			this.DataExtNames = new ObjectList();
			this.DataExtValues = new ObjectList();
			for (int j = 0; j < num; j++)
			{
				array3[j] = false;
			}
			// Fields take their values from the first matching tag. With a duplicated tag, the
			// second copy is never consumed and ends up in FieldNames unless it is an ignored line
			// or DataExt tag.
			for (int j = 0; j < this.FieldCount; j++)
			{
				if (this.Fields[j] != null)
				{
					int num2 = this.ApplyFieldValue(this.Fields[j], array, array2, num, importMode);
					if (num2 != -1)
					{
						array3[num2] = true;
					}
				}
			}
			for (int j = 0; j < num; j++)
			{
				if (!array3[j] && !this.IsIgnoredImportTag(array[j]))
				{
					this.FieldNames.Add(array[j]);
					this.FieldValues.Add(array2[j]);
				}
				// DataExtRet is kept out of the leftovers by IsIgnoredImportTag, but is still
				// parsed here into the custom-field lists.
				if (array[j].Equals("DataExtRet"))
				{
					this.AddDataExt(array2[j]);
				}
			}
		}

		protected internal virtual void OnResponseParsed(QbXmlDocument node)
		{
		}

		/// <summary>
		/// Uses its own document, so ResponseDocument and the xpath settings stay on the last
		/// reply.
		/// </summary>
		protected internal virtual void ProcessResponse(string qbxml, bool importMode)
		{
			QbXmlDocument document = new QbXmlDocument();
			document.HW(true);
			document.HG(qbxml);
			this.ParseResponse(document, importMode);
			this.OnResponseParsed(document);
		}

		/// <summary>
		/// Reloads ResponseDocument with the raw reply. When D is non-empty, the signon ticket
		/// reply is checked first, then the message-set level, then the first response element,
		/// whose statusCode and statusMessage go through tt. When that exception's UZ() is zero,
		/// the body from HY() is returned. A non-zero exception is thrown.
		/// </summary>
		protected internal string ExtractReturnedObject(string qbxml, int flags)
		{
			QbException error = null;
			try
			{
				this.ResponseDocument.UZ();
				this.ResponseDocument.HW(true);
				this.ResponseDocument.HG(qbxml);
				if (!this.D.Equals(""))
				{
					error = this.tL(this.ResponseDocument, flags, "/QBXML/SignonMsgsRs/SignonTicketRs");
				}
				if (error == null)
				{
					this.ResponseDocument.HD("/QBXML/QBXMLMsgsRs");
					// A messageSetStatusCode entry at the message-set level is reported as a
					// reused request Id with code 511.
					int num = this.ResponseDocument.HH();
					for (int i = 0; i < num; i++)
					{
						if (this.ResponseDocument.HN(i).Equals("messageSetStatusCode"))
						{
							error = new QbException(511, "The QBRequestId has been used previously for another request. Please use a different Id.");
						}
					}
				}
				if (error == null)
				{
					this.ResponseDocument.HD("/QBXML/QBXMLMsgsRs/[1]");
					int num2 = int.Parse(this.ResponseDocument.HY("statusCode"));
					error = this.tt(num2, QbXmlDocument.HH(this.ResponseDocument.HY("statusMessage")), flags);
					if (error.UZ() == 0)
					{
						return this.ResponseDocument.HY();
					}
				}
			}
			catch (FormatException)
			{
				throw new QbException(901, "Failure to parse error code", qbxml);
			}
			catch (QbParseException)
			{
				throw new QbException(901, "Internal error in XML Parser (ParseForReturnedObject)", qbxml);
			}
			if (error.UZ() != 0)
			{
				throw error;
			}
			// Reached only when the signon check returned an exception whose UZ() is zero.
			return "";
		}

		protected internal void SendRequest(string msg, int flags)
		{
			if (DebugMode)
			{
				base.Ua("\n\n*** DEBUGGING INFO --- Outgoing To QB: \n" + msg);
			}
			// this.UZ(msg) yields the reply text that is logged and checked below.
			string text = this.UZ(msg);
			if (DebugMode)
			{
				base.Ua("\n\n*** DEBUGGING INFO --- Incoming From QB: \n" + text);
			}
			string text2 = this.ExtractReturnedObject(text, flags);
			// Runs before ProcessResponse so the clear does not wipe the values just parsed. It
			// also drops the append-after fragments, so each one applies to a single request.
			this.ResetRequest();
			// Only add, modify and get load fields; a query's results stay in ResponseDocument.
			if (flags == 3 || flags == 1 || flags == 0)
			{
				this.LastResponse = text2;
				this.ProcessResponse(text2, false);
				return;
			}
			this.LastResponse = "";
		}

		protected internal virtual string ReadFieldName(int flag)
		{
			throw new QbException(303, "Invalid field index " + flag);
		}

		protected internal virtual void OnBeforeBuild(int flags)
		{
		}

		protected internal virtual int ThrowSpecialUsage(int cfdNdx, int flags)
		{
			throw new QbException(903, "Internal Error: Special usage for field " + cfdNdx + " under operation " + flags + " should not exist");
		}

		protected internal virtual void SetFieldAt(int cfdName, int cfdIndex)
		{
			throw new QbException(303, "Invalid field index " + cfdName);
		}

		protected internal virtual void ThrowUpdateUnsupported()
		{
			throw new QbException(421, "Update is not supported for this component.");
		}

		public string GetLastResponse()
		{
			return this.LastResponse;
		}

		/// <summary>
		/// A reply still wrapped in &lt;QBXML&gt; is unwrapped and status-checked with the add
		/// flag, and a failing status throws. Other text is taken as the returned object itself.
		/// Empty text leaves the fields cleared.
		/// </summary>
		public virtual void LoadResponse(string response)
		{
			this.ResetRequest();
			if (response.IndexOf("<QBXML>") != -1)
			{
				response = this.ExtractReturnedObject(response, 0);
			}
			this.LastResponse = response;
			if (!response.Equals(""))
			{
				this.ProcessResponse(response, false);
			}
		}

		private void EnsureConnection()
		{
			// Applies only when base.Ux() is true and D is empty.
			if (base.Ux() && this.D.Length == 0)
			{
				throw new QbException(821, "You must first explicitly open the connection to use QuickBooks Online.");
			}
		}

		public virtual void SendAdd()
		{
			this.EnsureConnection();
			string qbxml = this.BuildRequest(0, this.AddOpenTags(), this.AddCloseTags());
			this.SendRequest(qbxml, 0);
		}

		public virtual void SendModify()
		{
			this.EnsureConnection();
			this.UD(false);
			// In this class this throws 421, so a modify is built and sent only when a subclass
			// overrides the hook.
			this.ThrowUpdateUnsupported();
			string qbxml = this.BuildRequest(1, this.ModOpenTags(), this.ModCloseTags());
			this.SendRequest(qbxml, 1);
		}

		public void SendQuery()
		{
			this.EnsureConnection();
			string qbxml = this.BuildRequest(5, this.QueryOpenTag(), this.QueryCloseTag());
			this.SendRequest(qbxml, 5);
		}

		public virtual void SendGet(string name)
		{
			this.EnsureConnection();
			name = name.Trim();
			if (name.Equals(""))
			{
				throw new QbException(110, "An Id must be specified to Get.");
			}
			// Trimmed, so "  " counts as empty. The wrapper comes from UW(3) rather than
			// base.UB(), unlike add and query.
			string qbxml = this.UW(3) + this.GetOpenTag() + name + this.GetCloseTag() + base.UM();
			this.SendRequest(qbxml, 3);
		}

		internal virtual string ThrowFieldNotExist(string name, string fieldName_regular, int index)
		{
			throw new QbException(401, "The field does not exist: " + name + "." + fieldName_regular + "[" + index + "]");
		}

		internal virtual void ThrowFieldNotExistAt(string name, string fieldName_regular, string xmlBlob, int index)
		{
			throw new QbException(401, "The field does not exist: " + name + "." + fieldName_regular + "[" + index + "]");
		}

		/// <summary>
		/// Parses "Entity.Field" keys at the first dot. A trailing Name wraps the value in FullName
		/// and a trailing Id wraps it in ListID. For example, key "Lines.ItemName" with value
		/// "Widget" gives entity "Lines", field "Item" and
		/// "&lt;FullName&gt;Widget&lt;/FullName&gt;". Any failure while parsing becomes 112. The
		/// result goes to ThrowFieldNotExistAt, which throws 401 unless overridden.
		/// </summary>
		private void SetSpecialField(QbQueryArgument input)
		{
			string text = "";
			string val = "";
			int num = -1;
			string text2 = input.KW();
			string text3 = input.KF();
			try
			{
				int num2 = text2.IndexOf(".");
				num = input.KB();
				if (num2 == -1)
				{
					throw new QbException(112, "Incorrect special field syntax.");
				}
				text = StringUtil.Substring(text2, 0, num2);
				val = StringUtil.Substring(text2, num2 + 1);
				if (val.EndsWith("Name"))
				{
					val = StringUtil.Substring(val, 0, val.Length - 4);
					text3 = "<FullName>" + text3 + "</FullName>";
				}
				else if (val.EndsWith("Id"))
				{
					val = StringUtil.Substring(val, 0, val.Length - 2);
					text3 = "<ListID>" + text3 + "</ListID>";
				}
			}
			catch (Exception)
			{
				throw new QbException(112, "Incorrect special field syntax.");
			}
			this.ThrowFieldNotExistAt(text, val, text3, num);
		}

		/// <summary>
		/// Same key parsing for reads, except that TransactionId and LineId keep their suffix. A
		/// Name or Id read loads the raw value into a temporary QbSpecialField and returns its Ht()
		/// or HL(). QbParseException is rethrown, and any other exception, including the 401 from
		/// ThrowFieldNotExist, becomes 112.
		/// </summary>
		private string GetSpecialField(QbQueryArgument input)
		{
			string result;
			int num = -1;
			string text = input.KW();
			try
			{
				int num2 = text.IndexOf(".");
				num = input.KB();
				if (num2 == -1)
				{
					throw new QbException(112, "Incorrect special field syntax.");
				}
				string text3 = StringUtil.Substring(text, 0, num2);
				text = StringUtil.Substring(text, num2 + 1);
				string text4 = "";
				if (text.EndsWith("Name"))
				{
					text = StringUtil.Substring(text, 0, text.Length - 4);
					text4 = "Name";
				}
				else if (text.EndsWith("Id") && !text.Equals("TransactionId") && !text.Equals("LineId"))
				{
					text = StringUtil.Substring(text, 0, text.Length - 2);
					text4 = "Id";
				}
				string val = this.ThrowFieldNotExist(text3, text, num);
				if (text4.Equals(""))
				{
					result = val;
				}
				else
				{
					QbSpecialField text5 = new QbSpecialField(null, "", "", "", 0, 0, 2);
					text5.UM(val);
					if (text4.Equals("Name"))
					{
						result = text5.Ht();
					}
					else
					{
						result = text5.HL();
					}
				}
			}
			catch (Exception ex)
			{
				if (ex is QbParseException)
				{
					throw;
				}
				throw new QbException(112, "Incorrect special field syntax.");
			}
			return result;
		}

		/// <summary>
		/// Whether an existing value is found decides between a DataExt add and a modify. Clearing
		/// a value that was never set returns without sending anything. The writer is tagged 1 for
		/// transaction requests and 2 for report requests. An object without an Id, read back
		/// through SP, is refused with -1.
		/// </summary>
		public void SetCustomField(string key, string val)
		{
			if (!base.UB("3.0"))
			{
				throw new QbException(752, "Setting custom fields requires that QBXMLVersion be at least 3.0.");
			}
			string customField = this.GetCustomField(key);
			CustomFieldWriter customField2 = new CustomFieldWriter(cvl);
			customField2.UF(base.UW());
			customField2.cvv = cvv;
			customField2.Uo(key);
			customField2.Ue(val);
			if (this is TransactionCoreBase)
			{
				customField2.UP(1);
			}
			else if (this is QbReportRequest)
			{
				customField2.UP(2);
			}
			customField2.UV(this.EntityName());
			customField2.cwf = cwf;
			QbQueryArgument idArgument = new QbQueryArgument("Id");
			string text = this.SP(idArgument);
			if (text == null || text.Equals(""))
			{
				throw new QbException(-1, "You must retreive this object from QuickBooks before setting custom fields.");
			}
			customField2.UZ(text);
			((QbMessageBase)customField2).Uo(base.UQ());
			customField2.Ut(base.UD());
			if (customField.Equals(""))
			{
				if (val.Equals(""))
				{
					return;
				}
				customField2.SendAdd();
			}
			else
			{
				customField2.SendModify();
			}
			// After a successful send, the local cache is kept in step: a new key is appended, a
			// new non-empty value replaces the old one, and an empty value removes the entry. The
			// key is matched case-insensitively, as GetCustomField matches it; the lists are made
			// here when no reply was parsed.
			if (this.DataExtNames == null)
			{
				this.DataExtNames = new ObjectList();
				this.DataExtValues = new ObjectList();
			}
			int num = -1;
			for (int i = 0; i < this.DataExtNames.Size() && num == -1; i++)
			{
				if (StringUtil.EqualsIgnoreCase((string)this.DataExtNames.Get(i), key))
				{
					num = i;
				}
			}
			if (num == -1)
			{
				this.DataExtNames.Add(key);
				this.DataExtValues.Add(val);
				return;
			}
			if (!val.Equals(""))
			{
				this.DataExtValues.Set(val, num);
				return;
			}
			this.DataExtNames.Remove(num);
			this.DataExtValues.Remove(num);
		}

		/// <summary>
		/// Matches the key case-insensitively and returns the first hit. An absent key, a null list
		/// and an empty value all give "".
		/// </summary>
		public string GetCustomField(string key)
		{
			if (this.DataExtNames == null)
			{
				return "";
			}
			for (int i = 0; i < this.DataExtNames.Size(); i++)
			{
				string text = (string)this.DataExtNames.Get(i);
				if (text.ToLower().Equals(key.ToLower()))
				{
					return (string)this.DataExtValues.Get(i);
				}
			}
			return "";
		}

		public override void SH(string name, string value)
		{
		}

		public override string US(string name)
		{
			return "";
		}

		/// <summary>
		/// cwd is static, so setting it to zero affects every instance, not just this one.
		/// </summary>
		public virtual void ResetRequest()
		{
			this.ClearFieldState();
			this.FieldNames = new ObjectList();
			this.FieldValues = new ObjectList();
			this.appendAfterNames = new ObjectList();
			this.appendAfterValues = new ObjectList();
			QbMessageBase.cwd = 0;
			base.HK();
		}

		/// <summary>
		/// Handles reserved setting names first. Branches where KM() is true return a value; the
		/// others mostly store input.KF() and return "". A KW() containing a dot goes to the
		/// special-field parsers. Names that reach the final else are resolved as fields, then
		/// custom fields, then leftover reply tags, then base.SP.
		/// </summary>
		protected internal override string SP(QbQueryArgument input)
		{
			bool checkReadOnly = true;
			if (input.KW().IndexOf('.') != -1)
			{
				if (input.KM())
				{
					return this.GetSpecialField(input);
				}
				this.SetSpecialField(input);
				return "";
			}
			if (input.KZ("FullRequest"))
			{
				if (input.KM())
				{
					// Concatenation gives .NET's "True"/"False".
					return this.IsFullRequest + "";
				}
				this.IsFullRequest = input.Ka();
			}
			else if (input.KZ("xpath"))
			{
				if (input.KM())
				{
					return this.GetCurrentText();
				}
				this.SelectXmlPath(input.KF());
			}
			else if (input.KZ("HasXPath"))
			{
				// Answers whether the path matches in ResponseDocument, for reads and writes
				// alike.
				return this.HasXPathMatch(input.KF()) ? "True" : "False";
			}
			else if (input.KZ("XChildren"))
			{
				if (input.KM())
				{
					return this.CountNodes() + "";
				}
			}
			else if (input.KZ("XElement"))
			{
				if (input.KM())
				{
					return this.GetCurrentName();
				}
			}
			else if (input.KZ("XText"))
			{
				if (input.KM())
				{
					return this.GetNodeValue();
				}
			}
			else if (input.KZ("Get"))
			{
				if (input.KM())
				{
					return "";
				}
				// A write returns the get request text instead of storing anything.
				return this.BuildGetRequest(input.KF());
			}
			else if (input.KZ("sendername"))
			{
				if (input.KM())
				{
					return this.senderName;
				}
				this.senderName = input.KF();
			}
			else if (input.KZ("senderaddress"))
			{
				if (input.KM())
				{
					return this.senderAddress;
				}
				this.senderAddress = input.KF();
			}
			else if (input.KZ("sendrawxml"))
			{
				if (input.KM())
				{
					throw new QbParseException(401, "SendRawXML is a write-only configuration setting.");
				}
				// The value is trimmed and passed to SM with flag 0, and SM's result is returned.
				return this.SM(input.KF().Trim(), 0);
			}
			else if (input.KW().StartsWith("import-") && input.KM())
			{
				// Offset 7 skips "import-". The value comes from the last ParseAcctSyncImport, and
				// an unknown name gives 401.
				string text = StringUtil.Substring(input.KW(), 7);
				int num;
				for (num = 0; num < this.importTagNames.Size(); num++)
				{
					if (text.Equals(this.importTagNames.Get(num)))
					{
						break;
					}
				}
				if (num >= this.importTagNames.Size())
				{
					throw new QbException(401, input.KW() + " may not be accessed by a Config query");
				}
				return (string)this.importTagValues.Get(num);
			}
			else if (input.KZ("acctsync-import") && !input.KM())
			{
				this.ParseAcctSyncImport(input.KF());
				return QbConstants.cuy;
			}
			else if (input.KZ("AXMImport") && !input.KM())
			{
				this.ParseAcctSyncImport(input.KF());
				return QbConstants.cuy;
			}
			else if (input.KZ("AXMExport"))
			{
				return this.BuildAcctSyncExport();
			}
			else if (input.KZ("WebExport"))
			{
				// ThrowNoHttpContext builds the export and then always throws 862, so the return
				// is not reached.
				this.ThrowNoHttpContext();
				return QbConstants.cuy;
			}
			else if (input.KZ("forcelineitemupdate"))
			{
				if (input.KM())
				{
					return this.forceLineItemUpdate ? "True" : "False";
				}
				this.forceLineItemUpdate = input.Ka();
			}
			else if (input.KW().ToLower().StartsWith("appendafter:"))
			{
				if (!input.KM())
				{
					string val = StringUtil.Substring(input.KW(), 12).Trim();
					this.appendAfterNames.Add(val);
					this.appendAfterValues.Add(input.KF());
				}
			}
			else
			{
				string name;
				// "ro-" turns off the read-only check for this write only; the prefix is cut
				// before the field lookup.
				if (input.KW().StartsWith("ro-"))
				{
					name = StringUtil.Substring(input.KW(), 3);
					checkReadOnly = false;
				}
				else
				{
					name = input.KW();
				}
				name = name.Trim();
				FieldLookup offsetType = this.ResolveField(name);
				if (input.KM())
				{
					if (offsetType.L >= 0)
					{
						// Ht() of 1 marks a field that cannot be read, and Ht() of 0 one that
						// cannot be written.
						if (this.Fields[offsetType.L].Ht() == 1)
						{
							throw new QbException(403, "Read access attempted of write only field " + name);
						}
						if (offsetType.t == FieldKindNormal)
						{
							return this.Fields[offsetType.L].Ux();
						}
						QbSpecialField text2;
						try
						{
							text2 = (QbSpecialField)this.Fields[offsetType.L];
						}
						catch (Exception)
						{
							throw new QbException(999, "Error parsing config name.");
						}
						if (offsetType.t == FieldKindId)
						{
							return text2.HL();
						}
						return text2.Ht();
					}
					else
					{
						// Not a field: a non-empty custom field wins over a leftover reply tag of
						// the same name, and anything else goes to the base class.
						string customField = this.GetCustomField(input.KW());
						if (!customField.Equals(""))
						{
							return customField;
						}
						int num2 = this.FieldNames.IndexOf(input.KW());
						if (num2 != -1)
						{
							return (string)this.FieldValues.Get(num2);
						}
						return base.SP(input);
					}
				}
				else if (offsetType.L >= 0)
				{
					if (this.Fields[offsetType.L].Ht() == 0 && checkReadOnly)
					{
						string text3 = "Write access attempted of read only field " + name;
						throw new QbException(402, text3);
					}
					// UP(true) is called before the value is stored.
					this.Fields[offsetType.L].UP(true);
					if (offsetType.t == FieldKindNormal)
					{
						this.Fields[offsetType.L].UM(input.KF());
					}
					else
					{
						QbSpecialField text4;
						try
						{
							text4 = (QbSpecialField)this.Fields[offsetType.L];
						}
						catch (Exception)
						{
							throw new QbException(999, "Error parsing special field name.");
						}
						// An Id key sets the field through HJ and a Name key through HR, so
						// "CustomerName" and "CustomerId" write two different parts of the field
						// "Customer".
						if (offsetType.t == FieldKindId)
						{
							text4.HJ(input.KF());
						}
						else if (offsetType.t == FieldKindName)
						{
							text4.HR(input.KF());
						}
					}
					return "";
				}
				else
				{
					return base.SP(input);
				}
			}
			return "";
		}

		/// <summary>
		/// With IsFullRequest, the fragment is wrapped with base.UB() and base.UM(), and base.HK()
		/// is called afterward. Without it, only the bare Add fragment is returned, for embedding
		/// in a larger request.
		/// </summary>
		public string BuildAddRequest()
		{
			string result;
			if (this.IsFullRequest)
			{
				string text = base.UB() + this.AddOpenTags() + this.BuildBody(0) + this.AddCloseTags() + base.UM();
				base.HK();
				result = text;
			}
			else
			{
				result = this.AddOpenTags() + this.BuildBody(0) + this.AddCloseTags();
			}
			return result;
		}

		public string BuildModRequest()
		{
			string result;
			if (this.IsFullRequest)
			{
				string text = base.UB() + this.ModOpenTags() + this.BuildBody(1) + this.ModCloseTags() + base.UM();
				base.HK();
				result = text;
			}
			else
			{
				result = this.ModOpenTags() + this.BuildBody(1) + this.ModCloseTags();
			}
			return result;
		}

		/// <summary>
		/// Same empty-name rule as SendGet; only the full form adds the UW(3) and UM() wrapper.
		/// </summary>
		public string BuildGetRequest(string name)
		{
			name = name.Trim();
			if (name.Equals(""))
			{
				throw new QbException(110, "An Id must be specified to Get.");
			}
			string result;
			if (this.IsFullRequest)
			{
				result = this.UW(3) + this.GetOpenTag() + name + this.GetCloseTag() + base.UM();
			}
			else
			{
				result = this.GetOpenTag() + name + this.GetCloseTag();
			}
			return result;
		}

		/// <summary>
		/// These helpers work on the reply that ExtractReturnedObject loaded last, and
		/// SelectXmlPath moves the position the other helpers read from.
		/// </summary>
		public void SelectXmlPath(string path)
		{
			this.ResponseDocument.HD(path);
		}

		public string GetCurrentText()
		{
			return this.ResponseDocument.HW();
		}

		public int CountNodes()
		{
			return this.ResponseDocument.HB();
		}

		public string GetNodeValue()
		{
			return this.ResponseDocument.Hx();
		}

		public string GetCurrentName()
		{
			return this.ResponseDocument.HM();
		}

		public bool HasXPathMatch(string path)
		{
			return this.ResponseDocument.Ha(path);
		}

		/// <summary>
		/// Kind codes carried by FieldLookup; SP relies on them to tell plain, Id and Name accesses
		/// apart.
		/// </summary>
		private static int FieldKindNormal = 0;
		private static int FieldKindId = 1;
		private static int FieldKindName = 2;
		/// <summary>
		/// Static, so turning on request and reply logging affects every instance.
		/// </summary>
		public static bool DebugMode = false;
	}
}
