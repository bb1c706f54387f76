/*
 * Builds XML add, modify, query and get requests from a subclass's field table, sends them, checks
 * the reply status and loads the returned object back into the same fields. Each Send method runs
 * BuildRequest or a get string through SendRequest, which calls ExtractReturnedObject, then
 * ResetRequest, then ProcessResponse and ParseResponse, so parsed values land in freshly cleared
 * state. Reply tags that no field consumes are kept in FieldNames/FieldValues, and DataExt entries
 * are kept in DataExtNames/DataExtValues. The AccessSetting override routes named configuration settings to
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
		/// GetTag() tag matches; cleared by every ResetRequest.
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
			return base.countryCode.StartsWith("CA") || base.countryCode.StartsWith("OZ") || base.countryCode.StartsWith("AU") || base.countryCode.StartsWith("UK");
		}

		public bool IsUkOrAustralia()
		{
			return base.countryCode.StartsWith("OZ") || base.countryCode.StartsWith("AU") || base.countryCode.StartsWith("UK");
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
			this.ResponseDocument.Clear();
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
				i = this.FindFieldIndex(TextHelper.Substring(cname, 0, cname.Length - 4));
			}
			else if (cname.EndsWith("Id"))
			{
				fieldType = FieldKindId;
				i = this.FindFieldIndex(TextHelper.Substring(cname, 0, cname.Length - 2));
			}
			return new FieldLookup(i, fieldType);
		}

		protected internal int FindFieldIndex(string name)
		{
			// Linear scan using StringUtil.EqualsIgnoreCase on each field's GetName() name, passing over null slots;
			// returns -100 rather than -1 when nothing matches.
			int i = 0;
			int result;
			while (i < this.FieldCount)
			{
				if (this.Fields[i] != null && StringUtil.EqualsIgnoreCase(this.Fields[i].GetName(), name))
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
		/// Finds the reply tag for this field's GetTag() tag and hands it the value. When checkRO is
		/// set and obj.HasValue() is false, SetGiven(true) is also called. The returned index lets
		/// ParseResponse mark the tag as consumed.
		/// </summary>
		protected internal int ApplyFieldValue(QbField obj, string[] tags, string[] vals, int cOffset, bool checkRO)
		{
			int num = this.IndexOfName(tags, obj.GetTag(), cOffset);
			if (num != -1)
			{
				obj.LoadValue(vals[num]);
				if (checkRO && !obj.HasValue())
				{
					obj.SetGiven(true);
				}
			}
			return num;
		}

		/// <summary>
		/// Concatenates each field's fragment in table order. Flags used in this class are 0 add, 1
		/// modify, 3 get, 5 query, and 7 or 8 export with or without a set Id field. Fields are
		/// skipped when null or excluded by the base.IsOnline() test against IsDesktopOnly()/IsOnlineOnly().
		/// </summary>
		protected internal virtual string BuildBody(int flags)
		{
			string text = "";
			bool flag = false;
			this.OnBeforeBuild(flags);
			for (int i = 0; i < this.FieldCount; i++)
			{
				if (this.Fields[i] != null && (!base.IsOnline() || !this.Fields[i].IsDesktopOnly()) && (base.IsOnline() || !this.Fields[i].IsOnlineOnly()))
				{
					// Status 3 defers to the ThrowSpecialUsage hook, which throws in this class.
					// Status 2 suppresses output, and status 0 on a field whose HasValue() is false is
					// an error.
					int num = this.Fields[i].GetUsage(flags);
					// Remembers that the status came from the special-usage hook, so the 201
					// message can say the field is required in this context.
					flag = (num == 3);
					if (flag)
					{
						num = this.ThrowSpecialUsage(i, flags);
					}
					if (num == 2 && this.Fields[i].IsGiven() && flags == 1)
					{
						this.Warn(801, "User-set value of " + this.Fields[i].GetName() + ": " + this.Fields[i].GetValue() + " cannot be set for this operation. Ignoring.");
					}
					if (num == 0 && !this.Fields[i].HasValue() && flag)
					{
						throw new QbException(201, "Field " + this.Fields[i].GetName() + " is required in this context.");
					}
					if (num == 0 && !this.Fields[i].HasValue())
					{
						throw new QbException(201, "Required field " + this.Fields[i].GetName() + " not specified.");
					}
					if (num != 2 && this.Fields[i].HasFragment(flags))
					{
						text += this.Fields[i].GetFragment(flags);
					}
					// Appended even when the field itself produced no fragment.
					int num2 = this.appendAfterNames.IndexOf(this.Fields[i].GetTag());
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
			return base.GetHeader() + input_tag + this.BuildBody(flags) + ret_tag + base.GetFooter();
		}

		/// <summary>
		/// True only when a field named exactly "Id" exists and its HasValue() is true; this picks export
		/// flag 7 over 8.
		/// </summary>
		private bool HasIdField()
		{
			int i = 0;
			bool result;
			while (i < this.FieldCount)
			{
				if (this.Fields[i] != null && this.Fields[i].GetName().Equals("Id"))
				{
					if (this.Fields[i].HasValue())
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
			int num = XmlChecksum.Compute(text4);
			string text5 = "<?xml version=\"1.0\" ?>";
			text5 = text5 + "<AcctSync-Export Version=\"" + QbMessageBase.ExportVersion;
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
				xNode.Clear();
				xNode.SetIgnoreWhitespace(true);
				xNode.Load(qbxml);
				xNode.MoveTo("/AcctSync-Export");
				for (int i = 0; i < xNode.GetAttributeCount(); i++)
				{
					this.importTagNames.Add(xNode.GetAttributeName(i));
					this.importTagValues.Add(xNode.GetAttributeValue(i));
				}
				ObjectList children = xNode.GetChildren();
				int num4 = 0;
				for (int j = 0; j < children.Size(); j++)
				{
					QbNode node = (QbNode)children.Get(j);
					string name = node.GetName();
					if (name.Equals("SenderName"))
					{
						this.senderName = node.GetValue();
					}
					else if (name.Equals("SenderAddress"))
					{
						// Unlike SenderName, this takes xNode.GetInnerXml(node) rather than the node's GetValue()
						// text.
						this.senderAddress = xNode.GetInnerXml(node);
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
						string qbxml2 = xNode.GetOuterXml(node);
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
				string obj = QbXmlDocument.DecodeEntities(TextHelper.Substring(qb_qbxml, num + 13, num2));
				string text = QbXmlDocument.DecodeEntities(TextHelper.Substring(qb_qbxml, num3 + 14, num4));
				this.DataExtNames.Add(obj);
				this.DataExtValues.Add(text);
				return;
			}
			throw new QbException(901, "Error in XML Parser: No elements available.");
		}

		/// <summary>
		/// Works on the first element below the root. Each child's name and value are gathered into
		/// parallel arrays: leaf children give GetValue(), and others give node.GetInnerXml(child).
		/// </summary>
		protected internal void ParseResponse(QbXmlDocument node, bool importMode)
		{
			node.MoveTo("/[1]");
			ObjectList children = node.GetChildren();
			int num = children.Size();
			string[] array = new string[num];
			string[] array2 = new string[num];
			int i = 0;
			while (i < num)
			{
				QbNode child = (QbNode)children.Get(i);
				array[i] = child.GetName();
				if (child.GetChildCount() == 0)
				{
					array2[i] = child.GetValue();
				}
				else
				{
					array2[i] = node.GetInnerXml(child);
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
			document.SetIgnoreWhitespace(true);
			document.Load(qbxml);
			this.ParseResponse(document, importMode);
			this.OnResponseParsed(document);
		}

		/// <summary>
		/// Reloads ResponseDocument with the raw reply. When D is non-empty, the signon ticket
		/// reply is checked first, then the message-set level, then the first response element,
		/// whose statusCode and statusMessage go through StatusException. When that exception's GetCode() is zero,
		/// the body from GetInnerXml() is returned. A non-zero exception is thrown.
		/// </summary>
		protected internal string ExtractReturnedObject(string qbxml, int flags)
		{
			QbException error = null;
			try
			{
				this.ResponseDocument.Clear();
				this.ResponseDocument.SetIgnoreWhitespace(true);
				this.ResponseDocument.Load(qbxml);
				if (!this.onlineTicket.Equals(""))
				{
					error = this.CheckStatus(this.ResponseDocument, flags, "/QBXML/SignonMsgsRs/SignonTicketRs");
				}
				if (error == null)
				{
					this.ResponseDocument.MoveTo("/QBXML/QBXMLMsgsRs");
					// A messageSetStatusCode entry at the message-set level is reported as a
					// reused request Id with code 511.
					int num = this.ResponseDocument.GetAttributeCount();
					for (int i = 0; i < num; i++)
					{
						if (this.ResponseDocument.GetAttributeName(i).Equals("messageSetStatusCode"))
						{
							error = new QbException(511, "The QBRequestId has been used previously for another request. Please use a different Id.");
						}
					}
				}
				if (error == null)
				{
					this.ResponseDocument.MoveTo("/QBXML/QBXMLMsgsRs/[1]");
					int num2 = int.Parse(this.ResponseDocument.GetAttribute("statusCode"));
					error = this.StatusException(num2, QbXmlDocument.DecodeEntities(this.ResponseDocument.GetAttribute("statusMessage")), flags);
					if (error.GetCode() == 0)
					{
						return this.ResponseDocument.GetInnerXml();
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
			if (error.GetCode() != 0)
			{
				throw error;
			}
			// Reached only when the signon check returned an exception whose GetCode() is zero.
			return "";
		}

		protected internal void SendRequest(string msg, int flags)
		{
			if (DebugMode)
			{
				base.Log("\n\n*** DEBUGGING INFO --- Outgoing To QB: \n" + msg);
			}
			// this.Send(msg) yields the reply text that is logged and checked below.
			string text = this.Send(msg);
			if (DebugMode)
			{
				base.Log("\n\n*** DEBUGGING INFO --- Incoming From QB: \n" + text);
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
			// Applies only when base.IsOnline() is true and onlineTicket is empty.
			if (base.IsOnline() && this.onlineTicket.Length == 0)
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
			this.SetHandedOn(false);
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
			// Trimmed, so "  " counts as empty. The wrapper comes from GetHeader(3) rather than
			// base.GetHeader(), unlike add and query.
			string qbxml = this.GetHeader(3) + this.GetOpenTag() + name + this.GetCloseTag() + base.GetFooter();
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
			string text2 = input.GetName();
			string text3 = input.GetValue();
			try
			{
				int num2 = text2.IndexOf(".");
				num = input.GetIndex();
				if (num2 == -1)
				{
					throw new QbException(112, "Incorrect special field syntax.");
				}
				text = TextHelper.Substring(text2, 0, num2);
				val = TextHelper.Substring(text2, num2 + 1);
				if (val.EndsWith("Name"))
				{
					val = TextHelper.Substring(val, 0, val.Length - 4);
					text3 = "<FullName>" + text3 + "</FullName>";
				}
				else if (val.EndsWith("Id"))
				{
					val = TextHelper.Substring(val, 0, val.Length - 2);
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
		/// Name or Id read loads the raw value into a temporary QbSpecialField and returns its GetFullName()
		/// or GetListId(). QbParseException is rethrown, and any other exception, including the 401 from
		/// ThrowFieldNotExist, becomes 112.
		/// </summary>
		private string GetSpecialField(QbQueryArgument input)
		{
			string result;
			int num = -1;
			string text = input.GetName();
			try
			{
				int num2 = text.IndexOf(".");
				num = input.GetIndex();
				if (num2 == -1)
				{
					throw new QbException(112, "Incorrect special field syntax.");
				}
				string text3 = TextHelper.Substring(text, 0, num2);
				text = TextHelper.Substring(text, num2 + 1);
				string text4 = "";
				if (text.EndsWith("Name"))
				{
					text = TextHelper.Substring(text, 0, text.Length - 4);
					text4 = "Name";
				}
				else if (text.EndsWith("Id") && !text.Equals("TransactionId") && !text.Equals("LineId"))
				{
					text = TextHelper.Substring(text, 0, text.Length - 2);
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
					text5.LoadValue(val);
					if (text4.Equals("Name"))
					{
						result = text5.GetFullName();
					}
					else
					{
						result = text5.GetListId();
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
		/// through AccessSetting, is refused with -1.
		/// </summary>
		public void SetCustomField(string key, string val)
		{
			if (!base.IsVersionAtLeast("3.0"))
			{
				throw new QbException(752, "Setting custom fields requires that QBXMLVersion be at least 3.0.");
			}
			string customField = this.GetCustomField(key);
			CustomFieldWriter customField2 = new CustomFieldWriter(parent);
			customField2.SetVersion(base.GetVersion());
			customField2.source = source;
			customField2.SetName(key);
			customField2.SetValue(val);
			if (this is TransactionCoreBase)
			{
				customField2.SetKind(1);
			}
			else if (this is QbReportRequest)
			{
				customField2.SetKind(2);
			}
			customField2.SetEntity(this.EntityName());
			customField2.cwf = cwf;
			QbQueryArgument idArgument = new QbQueryArgument("Id");
			string text = this.AccessSetting(idArgument);
			if (text == null || text.Equals(""))
			{
				throw new QbException(-1, "You must retreive this object from QuickBooks before setting custom fields.");
			}
			customField2.SetOwnerId(text);
			((QbMessageBase)customField2).SetCompanyFile(base.GetCompanyFile());
			customField2.SetHandedOn(base.IsHandedOn());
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
			base.OnRequestBuilt();
		}

		/// <summary>
		/// Handles reserved setting names first. Branches where IsRead() is true return a value; the
		/// others mostly store input.GetValue() and return "". A GetName() containing a dot goes to the
		/// special-field parsers. Names that reach the final else are resolved as fields, then
		/// custom fields, then leftover reply tags, then base.AccessSetting.
		/// </summary>
		protected internal override string AccessSetting(QbQueryArgument input)
		{
			bool checkReadOnly = true;
			if (input.GetName().IndexOf('.') != -1)
			{
				if (input.IsRead())
				{
					return this.GetSpecialField(input);
				}
				this.SetSpecialField(input);
				return "";
			}
			if (input.IsNamed("FullRequest"))
			{
				if (input.IsRead())
				{
					// Concatenation gives .NET's "True"/"False".
					return this.IsFullRequest + "";
				}
				this.IsFullRequest = input.GetBoolValue();
			}
			else if (input.IsNamed("xpath"))
			{
				if (input.IsRead())
				{
					return this.GetCurrentText();
				}
				this.SelectXmlPath(input.GetValue());
			}
			else if (input.IsNamed("HasXPath"))
			{
				// Answers whether the path matches in ResponseDocument, for reads and writes
				// alike.
				return this.HasXPathMatch(input.GetValue()) ? "True" : "False";
			}
			else if (input.IsNamed("XChildren"))
			{
				if (input.IsRead())
				{
					return this.CountNodes() + "";
				}
			}
			else if (input.IsNamed("XElement"))
			{
				if (input.IsRead())
				{
					return this.GetCurrentName();
				}
			}
			else if (input.IsNamed("XText"))
			{
				if (input.IsRead())
				{
					return this.GetNodeValue();
				}
			}
			else if (input.IsNamed("Get"))
			{
				if (input.IsRead())
				{
					return "";
				}
				// A write returns the get request text instead of storing anything.
				return this.BuildGetRequest(input.GetValue());
			}
			else if (input.IsNamed("sendername"))
			{
				if (input.IsRead())
				{
					return this.senderName;
				}
				this.senderName = input.GetValue();
			}
			else if (input.IsNamed("senderaddress"))
			{
				if (input.IsRead())
				{
					return this.senderAddress;
				}
				this.senderAddress = input.GetValue();
			}
			else if (input.IsNamed("sendrawxml"))
			{
				if (input.IsRead())
				{
					throw new QbParseException(401, "SendRawXML is a write-only configuration setting.");
				}
				// The value is trimmed and passed to SendAsGiven with flag 0, and SendAsGiven's result is returned.
				return this.SendAsGiven(input.GetValue().Trim(), 0);
			}
			else if (input.GetName().StartsWith("import-") && input.IsRead())
			{
				// Offset 7 skips "import-". The value comes from the last ParseAcctSyncImport, and
				// an unknown name gives 401.
				string text = TextHelper.Substring(input.GetName(), 7);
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
					throw new QbException(401, input.GetName() + " may not be accessed by a Config query");
				}
				return (string)this.importTagValues.Get(num);
			}
			else if (input.IsNamed("acctsync-import") && !input.IsRead())
			{
				this.ParseAcctSyncImport(input.GetValue());
				return QbConstants.ImportAnswer;
			}
			else if (input.IsNamed("AXMImport") && !input.IsRead())
			{
				this.ParseAcctSyncImport(input.GetValue());
				return QbConstants.ImportAnswer;
			}
			else if (input.IsNamed("AXMExport"))
			{
				return this.BuildAcctSyncExport();
			}
			else if (input.IsNamed("WebExport"))
			{
				// ThrowNoHttpContext builds the export and then always throws 862, so the return
				// is not reached.
				this.ThrowNoHttpContext();
				return QbConstants.ImportAnswer;
			}
			else if (input.IsNamed("forcelineitemupdate"))
			{
				if (input.IsRead())
				{
					return this.forceLineItemUpdate ? "True" : "False";
				}
				this.forceLineItemUpdate = input.GetBoolValue();
			}
			else if (input.GetName().ToLower().StartsWith("appendafter:"))
			{
				if (!input.IsRead())
				{
					string val = TextHelper.Substring(input.GetName(), 12).Trim();
					this.appendAfterNames.Add(val);
					this.appendAfterValues.Add(input.GetValue());
				}
			}
			else
			{
				string name;
				// "ro-" turns off the read-only check for this write only; the prefix is cut
				// before the field lookup.
				if (input.GetName().StartsWith("ro-"))
				{
					name = TextHelper.Substring(input.GetName(), 3);
					checkReadOnly = false;
				}
				else
				{
					name = input.GetName();
				}
				name = name.Trim();
				FieldLookup offsetType = this.ResolveField(name);
				if (input.IsRead())
				{
					if (offsetType.Index >= 0)
					{
						// GetAccess() of 1 marks a field that cannot be read, and GetAccess() of 0 one that
						// cannot be written.
						if (this.Fields[offsetType.Index].GetAccess() == 1)
						{
							throw new QbException(403, "Read access attempted of write only field " + name);
						}
						if (offsetType.Kind == FieldKindNormal)
						{
							return this.Fields[offsetType.Index].GetValue();
						}
						QbSpecialField text2;
						try
						{
							text2 = (QbSpecialField)this.Fields[offsetType.Index];
						}
						catch (Exception)
						{
							throw new QbException(999, "Error parsing config name.");
						}
						if (offsetType.Kind == FieldKindId)
						{
							return text2.GetListId();
						}
						return text2.GetFullName();
					}
					else
					{
						// Not a field: a non-empty custom field wins over a leftover reply tag of
						// the same name, and anything else goes to the base class.
						string customField = this.GetCustomField(input.GetName());
						if (!customField.Equals(""))
						{
							return customField;
						}
						int num2 = this.FieldNames.IndexOf(input.GetName());
						if (num2 != -1)
						{
							return (string)this.FieldValues.Get(num2);
						}
						return base.AccessSetting(input);
					}
				}
				else if (offsetType.Index >= 0)
				{
					if (this.Fields[offsetType.Index].GetAccess() == 0 && checkReadOnly)
					{
						string text3 = "Write access attempted of read only field " + name;
						throw new QbException(402, text3);
					}
					// SetGiven(true) is called before the value is stored.
					this.Fields[offsetType.Index].SetGiven(true);
					if (offsetType.Kind == FieldKindNormal)
					{
						this.Fields[offsetType.Index].LoadValue(input.GetValue());
					}
					else
					{
						QbSpecialField text4;
						try
						{
							text4 = (QbSpecialField)this.Fields[offsetType.Index];
						}
						catch (Exception)
						{
							throw new QbException(999, "Error parsing special field name.");
						}
						// An Id key sets the field through SetListId and a Name key through SetFullName, so
						// "CustomerName" and "CustomerId" write two different parts of the field
						// "Customer".
						if (offsetType.Kind == FieldKindId)
						{
							text4.SetListId(input.GetValue());
						}
						else if (offsetType.Kind == FieldKindName)
						{
							text4.SetFullName(input.GetValue());
						}
					}
					return "";
				}
				else
				{
					return base.AccessSetting(input);
				}
			}
			return "";
		}

		/// <summary>
		/// With IsFullRequest, the fragment is wrapped with base.GetHeader() and base.GetFooter(), and base.OnRequestBuilt()
		/// is called afterward. Without it, only the bare Add fragment is returned, for embedding
		/// in a larger request.
		/// </summary>
		public string BuildAddRequest()
		{
			string result;
			if (this.IsFullRequest)
			{
				string text = base.GetHeader() + this.AddOpenTags() + this.BuildBody(0) + this.AddCloseTags() + base.GetFooter();
				base.OnRequestBuilt();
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
				string text = base.GetHeader() + this.ModOpenTags() + this.BuildBody(1) + this.ModCloseTags() + base.GetFooter();
				base.OnRequestBuilt();
				result = text;
			}
			else
			{
				result = this.ModOpenTags() + this.BuildBody(1) + this.ModCloseTags();
			}
			return result;
		}

		/// <summary>
		/// Same empty-name rule as SendGet; only the full form adds the GetHeader(3) and GetFooter() wrapper.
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
				result = this.GetHeader(3) + this.GetOpenTag() + name + this.GetCloseTag() + base.GetFooter();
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
			this.ResponseDocument.MoveTo(path);
		}

		public string GetCurrentText()
		{
			return this.ResponseDocument.GetPath();
		}

		public int CountNodes()
		{
			return this.ResponseDocument.GetChildCount();
		}

		public string GetNodeValue()
		{
			return this.ResponseDocument.GetValue();
		}

		public string GetCurrentName()
		{
			return this.ResponseDocument.GetName();
		}

		public bool HasXPathMatch(string path)
		{
			return this.ResponseDocument.HasPath(path);
		}

		/// <summary>
		/// Kind codes carried by FieldLookup; AccessSetting relies on them to tell plain, Id and Name accesses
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
