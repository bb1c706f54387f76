/*
 * Searches QuickBooks credit card credits through an nsoftware.InQB search object, filtering by
 * reference number, payee, account, transaction and modified dates, and paid status, and pushes
 * each match into the operation context. A first call registers its search object in
 * QBBase.connectionTable under connectionguid. A later call that passes rows@next with that guid
 * continues from the stored object with GetNextPage. While more results may follow, rows carry the
 * running output count as their continuation token, and the connection is closed when the count
 * equals maxResults or no responses remain. Info describes the inputs, and errors close the
 * connection and rethrow as DataAccessException.
 */
using System;
using System.Text;
using MelmeTro;
using nsoftware.InQB;
using System.Management;
using DataAccess;

namespace MelmeTro.QbOps
{
    /// <summary>
    /// A new search runs OpenQBConnection, SearchTx, LogSearch, Search and PushCCCredit in that
    /// order, and CloseQBConnection ends the connection on each finishing path.
    /// </summary>
    public class SearchCCCredit : CCCreditBase, RSBOperation
    {
        #region RSBOperation Members
        /// <summary>
        /// Example with pagesize=40 and maxresults=90 on QBXML 5 or later: the first call emits
        /// rows 1 to 40, and the next call with rows@next=40 emits 41 to 80. A third call emits 81
        /// to 90 with row 90 untokened and closes the connection, as long as pagesize and
        /// maxresults accompany each call.
        /// </summary>
        public void Exec(RSBContext ctx)
        {
			// Counts emitted rows rather than scanned records; a resumed call starts it from the
			// rows@next value.
			int currentOutputCount 	= 0;
            String nextToken  	= ctx.GetInput("rows@next");
            String connectionGuid   = ctx.GetInput("connectionguid");
            // Set in the catch block so the finally block can close the connection before
            // rethrowing.
            Exception ex           	= null;
			// Built fresh each call and replaced on resume by the stored object. The error path
			// closes whichever one is current.
			EObjSearch objSearch = new EObjSearch();
            try
            {
 				int maxResults 		= 0;
                int pageSize		= 0;
                String qbXmlVersion = ctx.GetInput("qbxmlversion");

                String strMaxResults    = ctx.GetInput("maxresults");
                String strPageSize      = ctx.GetInput("pagesize");

                if (!RSBUtils.HasNoValue(strPageSize))
                {
                    try
                    {
                        // Converted with GetAsLong and narrowed to int. A conversion failure gets
                        // a fixed message that the outer catch wraps again.
                        pageSize = (int)RSBUtils.GetAsLong(strPageSize);
                    }
                    catch (Exception e)
                    {
                        throw new DataAccessException("A non-integral value was specified for PageSize, which must be an integer.");
                    }
                }

                //Setting PageSize to 0 if the QBXML version is 3.0 or 4.0 as they are not supported
                double qbxmlver = ToDouble(qbXmlVersion);
                // Paging is turned off below version 5, and maxResults then stays 0 as well, so
                // only SearchTx sees the maxresults text and the emit loop has no cap.
                if (qbxmlver < 5)
                    pageSize = 0;

                if (pageSize > 0)
                {
                    if (!RSBUtils.HasNoValue(strMaxResults))
                    {
                        maxResults = (int)(RSBUtils.GetAsLong(strMaxResults));
                    }

                    // Example: pagesize=40 with maxresults=90 or none sets a 40-row page, while
                    // maxresults=15 sets no page limit and the loop stops after 15 rows.
                    if (maxResults <= 0 || maxResults > pageSize)
                    {
                        objSearch.SetMaxReturned_2(pageSize);
                    }
                }
         
                bool doSearch = true;
                // Resume only when a token and a guid are both present and the guid is registered
                // in connectionTable.
                if (!(RSBUtils.HasNoValue(nextToken) || RSBUtils.HasNoValue(connectionGuid) ||
                    (!QBBase.connectionTable.ContainsKey(connectionGuid))))
                {
                    doSearch = false;
                }
                else
                {
                    // A token here means its guid is missing or unregistered, and the request is
                    // refused rather than starting over.
                    if (!RSBUtils.HasNoValue(nextToken))
                    {
                        throw new RSBException("500","Unable to retrieve next page of results from a closed connection.");                   
                    }

                    // With no token at this point, this rejects a new search whose guid is still
                    // registered, so a stored search is not overwritten.
                    if (!(RSBUtils.HasNoValue(connectionGuid) ||
                        (!QBBase.connectionTable.ContainsKey(connectionGuid))))
                    {
                        throw new RSBException("500","Attempted to retrieve next page of results without a starting point.");
                    }
                }
                if (doSearch)
                { 
                	// Stored before the connection opens so resume calls and every close path find
                	// it by guid.
                	QBBase.connectionTable.Add(connectionGuid, objSearch);
                	OpenQBConnection(ctx, objSearch, connectionGuid);
                	objSearch.SetObjectType_1(10); // Proper type for searching CCCredit

                    String refNum			= ctx.GetInput("referencenumber");
                    String payeeName		= ctx.GetInput("payeename");
                    String payeeID			= ctx.GetInput("payeeid");
                    String	accountName		= ctx.GetInput("accountname");
                    String	accountID		= ctx.GetInput("accountid");
                    // The deprecated startdate and enddate act as fallbacks, and starttxndate and
                    // endtxndate override them when non-empty.
                    String startTxnDate     = NormalizeDate(ctx.GetInput("startdate"));
                    String endTxnDate       = NormalizeDate(ctx.GetInput("enddate"));

                    if (!RSBUtils.HasNoValue(ctx.GetInput("starttxndate")))
                    {
                        startTxnDate = NormalizeDate(ctx.GetInput("starttxndate"));
                    }

                    if (!RSBUtils.HasNoValue(ctx.GetInput("endtxndate")))
                    {
                        endTxnDate = NormalizeDate(ctx.GetInput("endtxndate"));
                    }
 
                    String startModTime     = NormalizeDateTime(ctx, ctx.GetInput("startmodifieddate"));
                    String endModTime       = NormalizeDateTime(ctx, ctx.GetInput("endmodifieddate"));

                    // SearchTx receives every filter at once, with accountname and accountid
                    // supplying the account parameters.
                    SearchTx(ctx, objSearch, refNum, payeeName, payeeID, accountName, accountID, startTxnDate,
                        endTxnDate, startModTime, endModTime, strMaxResults);
                    objSearch.SetIngoreItemLineDetail(false);
                    
                    // Lower-cased so that ALL, Paid or unpaid match the lower-case comparisons.
                    String paidStatus = ctx.GetInput("paidstatus").ToLower();
                    
                    // Resulting codes: all→1, paid→2, unpaid→3, and any other text→0.
                    objSearch.SetPaidStatus(0);

                    if (paidStatus.Equals("all"))
                    {
                        objSearch.SetPaidStatus(1);
                    }
                    else if (paidStatus.Equals("paid"))
                    {
                        objSearch.SetPaidStatus(2);
                    }
                    else if (paidStatus.Equals("unpaid"))
                    { 
                        objSearch.SetPaidStatus(3);
                    }
                    else
                    {
                        objSearch.SetPaidStatus(0);
                    }
                    
                  
                    // A given ispaid wins over paidstatus: true, t or 1 maps to 2, and false, f or
                    // 0 maps to 3. The comparison is case-sensitive, so 'TRUE' or other text keeps
                    // the paidstatus result.
                    if (!RSBUtils.HasNoValue(ctx.GetInput("ispaid")))
                    {
                        String isPaid = ctx.GetInput("ispaid");
                        if (isPaid.Equals("true") || isPaid.Equals("t") || isPaid.Equals("1"))
                        {
                            objSearch.SetPaidStatus(2);
                        }
                        else if (isPaid.Equals("false") || isPaid.Equals("f") || isPaid.Equals("0"))
                        {
                            objSearch.SetPaidStatus(3);
                        }
                    }
                    LogSearch(ctx, objSearch);
                    // Re-applied as the final setting before Search so the page limit is the one
                    // in effect.
                    if (pageSize > 0)
                    {
                        if (maxResults <= 0 || maxResults > pageSize)
                        {
                            objSearch.SetMaxReturned_2(pageSize);
                        }
                    }
                    
                    objSearch.Search();
                    // The cap check precedes loading each record, so no row beyond maxResults is
                    // built or pushed.
                    for (int i = 0; i < objSearch.GetCount(); i++)
                    {
                        if (maxResults > 0 && currentOutputCount >= maxResults)
                        {
                            break;
                        }
						ECCCredit ObjCCCredit = new ECCCredit();
                        ObjCCCredit.SetConfig("EnforceMaxLength=False");
                        ObjCCCredit.SetXML(objSearch.GetXMLbyIndex(i));
						// Clearing ctx for each record keeps one credit's values from leaking into
						// the next push.
						ctx.Clear(null);

                        // Each line-oriented mode emits a credit only when its line count on the
                        // record is above zero, while 'transaction' always emits. Any other value,
                        // including different casing, emits nothing and does not advance the
                        // count.
                        if ((ctx.GetInput("outputitem").Equals("lineitem") && ObjCCCredit.GetItemLineRetCount() > 0) ||
                            (ctx.GetInput("outputitem").Equals("expenseitem") && ObjCCCredit.GetExpenseLineRetCount() > 0) ||
                            (ctx.GetInput("outputitem").Equals("transaction")))
                        {
                            currentOutputCount++;
                            // The running count becomes the row's token, for example '12' on the
                            // twelfth row. It is left blank on the row that reaches maxResults and
                            // on every row once ResponseStatusCount is 0.
                            if (maxResults != currentOutputCount && objSearch.GetResponseStatusCount() != 0)
                            {
								PushCCCredit(ctx, ObjCCCredit, ""+ currentOutputCount);
                            }
                            else
                            {
                                PushCCCredit(ctx, ObjCCCredit, ""); 
                            }
                        }
                    }

                    // If neither holds, the stored search remains registered and open for a later
                    // call.
                    if (maxResults == currentOutputCount || objSearch.GetResponseStatusCount() == 0) //already hit the max results we want, or nomore records to fetch
                    {
                        CloseQBConnection(ctx, objSearch, connectionGuid);
                    }
                }
                else
                {
                	// The cast expects the EObjSearch that the fresh-search path stored under this
                	// guid.
                	objSearch = (EObjSearch)QBBase.connectionTable[connectionGuid];
			        // Resuming needs pagesize again and remaining responses on the stored search.
			        if (pageSize > 0 && (objSearch.GetResponseStatusCount() > 0))
			        {
						if (maxResults > 0 && currentOutputCount >= maxResults)
						{
						  	CloseQBConnection(ctx, objSearch, connectionGuid);
						}
						else
						{
							// rows@next is the number already emitted, so 40 continues numbering
							// at 41. A non-numeric token makes int.Parse throw into the error
							// path.
							String strLastOutputCount = ctx.GetInput("rows@next");
							currentOutputCount = int.Parse(strLastOutputCount);
							objSearch.GetNextPage();	
						}
						
						// Applies the same cap, filter and token rules as the first page. A
						// cross-call cap requires maxresults to be resent.
						for (int i = 0; i < objSearch.GetCount(); i++)
					    {
							if (maxResults > 0 && currentOutputCount >= maxResults)
							{
							  	break;
							}
							ECCCredit ObjCCCredit = new ECCCredit();
                            ObjCCCredit.SetConfig("EnforceMaxLength=False");
                            ObjCCCredit.SetXML(objSearch.GetXMLbyIndex(i));
							ctx.Clear(null);
                            
                            if ((ctx.GetInput("outputitem").Equals("lineitem") && ObjCCCredit.GetItemLineRetCount() > 0) ||
                                (ctx.GetInput("outputitem").Equals("expenseitem") && ObjCCCredit.GetExpenseLineRetCount() > 0) ||
                                (ctx.GetInput("outputitem").Equals("transaction")))
                            {
                                currentOutputCount++;
                                if (maxResults != currentOutputCount && objSearch.GetResponseStatusCount() != 0)
                                {
									PushCCCredit(ctx, ObjCCCredit, ""+ currentOutputCount);
                                }
                                else
                                {
                                    PushCCCredit(ctx, ObjCCCredit, ""); 
                                }
                            }
					    }
					
						if ((maxResults == currentOutputCount) || (objSearch.GetResponseStatusCount() == 0)) //already hit the max results we want, or nomore records to fetch
						{
							CloseQBConnection(ctx, objSearch, connectionGuid);
						}
			        }
			        else
			        {
						// Reached when pagesize was omitted or no responses remain, closing the
						// connection with no rows emitted.
						CloseQBConnection(ctx, objSearch, connectionGuid);	
			        }
                }
            }
            catch (Exception e)
            {
                // Collects every failure, the routing RSBExceptions included, so cleanup is done
                // once.
                ex = e;
            }
            finally
            {
                if (ex != null)
                {
                   	// Closes via the overload without a guid, then rethrows the original error's
                   	// text inside a DataAccessException.
                   	CloseQBConnection(ctx, objSearch);
                    throw new DataAccessException(RSBUtils.ExceptionToString(ex));
                }
            }
        }


        /// <summary>
        /// Assembles the rsb:info descriptor from concatenated markup: the description, the NS and
        /// QBBasic fragments, one input element per parameter, then OutCCCreditInfo and the closing
        /// tag.
        /// </summary>
        public string Info()
        {
        	StringBuilder content 	= new StringBuilder();
            content.Append("<rsb:info                        ");
            content.Append(    "desc='Searches CCCredits in QuickBooks by ref number, transaction dates, paid status, account name, and/or payee name.'>");
            content.Append(NS);
            content.Append(QBBasic);
            content.Append("<input name='referencenumbermatchtype' desc='Type of match to perform on reference number.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
            content.Append("<input name='referencenumber'    desc='The CCCredit reference number.' />");
            content.Append("<input name='payeename'          desc='Reference to entity from whom merchandise was purchased.'/>");
            content.Append("<input name='payeeid'            desc='Reference to entity from whom merchandise was purchased.'/>");
            content.Append("<input name='accountname'        desc='Reference to the Account name.'/>");
            content.Append("<input name='accountid'          desc='Reference to the Account id.'/>");
            content.Append("<input name='startdate'          desc='An alias for starttxndate. This input is deprecated and will be removed in the next version.'/>");
            content.Append("<input name='enddate'            desc='An alias for endtxndate. This input is deprecated and will be removed in the next version.'/>");    
            content.Append("<input name='starttxndate'       desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");    
            content.Append("<input name='endtxndate'         desc='Latest transaction date to search for (ex: 2011-03-03).'/>");
            content.Append("<input name='startmodifieddate'  desc='Earliest modified datetime to search for.'/>");
            content.Append("<input name='endmodifieddate'    desc='Latest modified datetime to search for.'/>");
            content.Append("<input name='maxresults'         desc='Maximum number of results to be returned from this search.'/>");
            // Exec lower-cases this input before comparing, so the upper-case names shown here
            // match.
            content.Append("<input name='paidstatus'         desc='Limits the search to paid or unpaid transactions only. Possible values to be entered: ALL, PAID, UNPAID.' default = 'ALL'/>");
            // When recognised, this takes priority over paidstatus in Exec.
            content.Append("<input name='ispaid'              desc='Alternative method of specifying the paid status. Insert true, t, 1, false, f, or 0.'/>");
            content.Append("<input name='includelineitems'   desc='Whether or not to include line items in the response. Set to either true or false.' default='true'/>");
            // Exec treats this as 0 when qbxmlversion is below 5.
            content.Append("<input name='pagesize'           desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
            content.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
            // Pass the token found on the last row returned by the previous call.
            content.Append("<input name='rows@next'          desc='Token identifying the next set of results.'/>");
            content.Append("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
            content.Append(OutCCCreditInfo);
            content.Append("</rsb:info>");

            return content.ToString();
        }

        #endregion
    }
}
