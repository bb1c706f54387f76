/*
 * Runs a bill payment search against QuickBooks through an nsoftware.InQB search object and pushes
 * each match into the operation context, optionally spread over several calls. Info describes the
 * accepted inputs. Exec either starts a fresh search and registers its search object in the shared
 * QBBase.connectionTable under the caller's connectionguid, or, when rows@next arrives with a
 * registered guid, resumes that stored object with GetNextPage. While more results can follow,
 * each emitted row carries the running output count as its next-page token. The connection is
 * closed through CloseQBConnection when the count equals maxResults or no responses remain, and
 * any failure closes it and resurfaces as a DataAccessException.
 */
using System;
using System.Text;
using MelmeTro;
using nsoftware.InQB;
using DataAccess;

namespace MelmeTro.QbOps
{
    /// <summary>
    /// On a fresh search Exec calls OpenQBConnection, SearchTx, LogSearch, Search and
    /// PushBillPayment in that order, and CloseQBConnection on every exit that ends the connection.
    /// </summary>
    public class SearchBillPayment : BillPaymentBase, RSBOperation
    {
        /// <summary>
        /// Builds the rsb:info descriptor by plain string concatenation: the operation description,
        /// the shared NS and QBBasic fragments, one input element per parameter, then
        /// OutBillPaymentInfo. Each attribute value must therefore keep its own quoting.
        /// </summary>
        public string Info()
        {
        	StringBuilder content 	= new StringBuilder();
           	// The trailing spaces only separate the tag name from the desc attribute appended
           	// next, and the '>' at the end of that string closes the opening tag.
           	content.Append("<rsb:info                   ");
            content.Append(    "desc='Searches BillPayment in QuickBooks by ref number, payment status, transaction dates.'>");
            content.Append(NS);
            content.Append(QBBasic);

            // Exec compares this value case-insensitively against 'check', so any other value, not
            // only CreditCard, selects the second object type.
            content.Append("<input name='paymentmethod'        desc='Indicates searching whether the Bill Payment is being made with a check or a credit card.' values='Check,CreditCard' default='Check'/>");
            content.Append("<input name='referencenumbermatchtype' desc='Type of match to perform on reference number.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
            content.Append("<input name='referencenumber'            desc='The BillPayment reference number.' />");
            content.Append("<input name='payeename'            desc='Payee name BillPayment(s) are recorded under.'/>");
            content.Append("<input name='payeeid'              desc='Payee name BillPayment(s) are recorded under.'/>");
            content.Append("<input name='accountspayable'      desc='Reference to the Accounts Payable account.'/>");
            content.Append("<input name='accountspayableid'    desc='Reference to the Accounts Payable account.'/>");
            // Exec still reads startdate and enddate, but a non-empty starttxndate or endtxndate
            // replaces them.
            content.Append("<input name='startdate'            desc='An alias for starttxndate. This input is deprecated and will be removed in the next version.'/>");
            content.Append("<input name='enddate'              desc='An alias for endtxndate. This input is deprecated and will be removed in the next version.'/>");
            content.Append("<input name='starttxndate'         desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");    
            content.Append("<input name='endtxndate'           desc='Latest transaction date to search for (ex: 2011-03-03).'/>");
            content.Append("<input name='startmodifieddate'    desc='Earliest modified datetime to search for.'/>");
            content.Append("<input name='endmodifieddate'      desc='Latest modified datetime to search for.'/>");
            content.Append("<input name='maxresults'           desc='Maximum number of results to be returned from this search.'/>");
            content.Append("<input name='includelinkedtxns'    desc='Whether or not to include linked transactions in the response. Set to either true or false.' default='true'/>");
            // Exec forces the page size to 0 when qbxmlversion converts to a number below 5.
            content.Append("<input name='pagesize'             desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
            content.Append("<input name='outputitem'           desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,applyto'/>");
            // The value to send back is the token carried by the last row of the previous call.
            // Together with connectionguid it selects the resume path.
            content.Append("<input name='rows@next'          desc='Token identifying the next set of results.'/>");
            content.Append("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
            content.Append(OutBillPaymentInfo);
            content.Append("</rsb:info>");

            return content.ToString();
        }

        /// <summary>
        /// Chooses between a new search and resuming a stored one, then emits matches one at a
        /// time. Example on QBXML 5 or later with pagesize=50 and maxresults=120: the first call
        /// yields rows tokened 1 to 50. A second call with rows@next=50 and the same guid yields 51
        /// to 100. A third call stops at row 120 with an empty token and closes the connection, as
        /// long as pagesize and maxresults are sent on every call.
        /// </summary>
        public void Exec(RSBContext ctx)
        {
			// Counts rows actually emitted, not records scanned; on resume it is reseeded from
			// rows@next.
			int currentOutputCount 		= 0;
            String nextToken       		= ctx.GetInput("rows@next");
            String connectionGuid  		= ctx.GetInput("connectionguid");
            // Holds any failure from the try block so the finally block can close the connection
            // before rethrowing.
            Exception ex           		= null;
			// A new object is built on every call. The resume path overwrites it with the stored
			// one, and the error path closes whichever is current.
			EObjSearch objSearch		= new EObjSearch();
            try
            { 
                int maxResults          = 0;
                int pageSize            = 0;
                string qbXmlVersion     = ctx.GetInput("qbxmlversion");

                String strMaxResults    = ctx.GetInput("maxresults");
                String strPageSize      = ctx.GetInput("pagesize");
   
                if (!RSBUtils.HasNoValue(strPageSize))
                {
                    try
                    {
                        // GetAsLong's result is narrowed to int. A parse failure is replaced with
                        // a fixed message, which the outer catch then wraps again.
                        pageSize = (int)RSBUtils.GetAsLong(strPageSize);
                    }
                    catch (Exception e)
                    {
                        throw new DataAccessException("A non-integral value was specified for PageSize, which must be an integer.");
                    }
                }
                
                //Setting PageSize to 0 if the QBXML version is 3.0 or 4.0 as they are not supported
                double qbxmlver = ToDouble(qbXmlVersion);
                // Below version 5 paging is off. Because maxresults is read only inside the
                // pageSize > 0 block, maxResults also stays 0, so the emit loop applies no cap of
                // its own, while the raw maxresults text still reaches SearchTx.
                if (qbxmlver < 5)
                    pageSize = 0;

                if (pageSize > 0)
                {
                    if (!RSBUtils.HasNoValue(strMaxResults))
                    {
                        // Here maxResults counts emitted rows across all pages of one connection,
                        // not per page.
                        maxResults = (int)(RSBUtils.GetAsLong(strMaxResults));
                    }

                    // The page limit is set only when no smaller overall cap exists. With
                    // pagesize=50, maxresults=20 leaves the limit unset and the loop stops at 20,
                    // while maxresults=120 or none sets 50.
                    if (maxResults <= 0 || maxResults > pageSize)
                    {
                        objSearch.SetMaxReturned_2(pageSize);
                    }
                }
         
                bool doSearch = true;
                // Resume needs all three: a token, a guid, and that guid present in
                // connectionTable. Any other combination is a new search.
                if (!(RSBUtils.HasNoValue(nextToken) || RSBUtils.HasNoValue(connectionGuid) ||
                    !QBBase.connectionTable.ContainsKey(connectionGuid)))
                {
                    doSearch = false;
                }
                else
                {
                    // In this branch a token means the guid was missing or not registered, so the
                    // request is rejected rather than silently starting a new search.
                    if (!RSBUtils.HasNoValue(nextToken))
                    {
                        throw new RSBException("500","Unable to retrieve next page of results from a closed connection.");                   
                    }

                    // Reached only without a token, this fires for a new search whose guid is
                    // already registered, so a stored search is not replaced by a new one.
                    if (!(RSBUtils.HasNoValue(connectionGuid) ||
                        (!QBBase.connectionTable.ContainsKey(connectionGuid))))
                    {
                        throw new RSBException("500","Attempted to retrieve next page of results without a starting point.");
                    }
                }

                if (doSearch) 
                {
                	// Registration comes before the connection opens, so later resume calls and
                	// the close calls below find the object under the same guid.
                	QBBase.connectionTable.Add(connectionGuid, objSearch);
                	OpenQBConnection(ctx, objSearch, connectionGuid);
                                                       // The value is lower-cased first, so 'Check' and
                                                       // 'CHECK' both select 40, and every other value
                                                       // selects 41.
                                                       if (ctx.GetInput("paymentmethod").ToLower().Equals("check"))
                    {
                        objSearch.SetObjectType_1(40); // Proper type for searching BillPayment
                    }
                    else
                    {
                        objSearch.SetObjectType_1(41);
                    }

					String accountsPayable	= ctx.GetInput("accountspayable");
                    String accountsPayableID    = ctx.GetInput("accountspayableid");
                    String payeeName        = ctx.GetInput("payeename");
                    String payeeID          = ctx.GetInput("payeeid");
                    String refNumber        = ctx.GetInput("referencenumber");
                    // The deprecated startdate and enddate only seed the range; the non-empty
                    // newer inputs checked below overwrite them.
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

                    // All filters go to SearchTx in one call, and the maxresults text is passed
                    // as-is even when paging is on.
                    SearchTx(ctx, objSearch, refNumber, payeeName, payeeID, accountsPayable, accountsPayableID, startTxnDate,
                        endTxnDate, startModTime, endModTime, strMaxResults);
                    LogSearch(ctx, objSearch);
      
                    // The page limit is set again after SearchTx and LogSearch, which makes it the
                    // last limit set before Search runs.
                    if (pageSize > 0)
                    {
                        if (maxResults <= 0 || maxResults > pageSize)
                        {
                            objSearch.SetMaxReturned_2(pageSize);
                        }
                    }
                    
                    objSearch.Search();
                    // The cap is tested before a record is loaded, so once maxResults rows are out
                    // no further record is parsed or pushed.
                    for (int i = 0; i < objSearch.GetCount(); i++)
                    {
                        if (maxResults > 0 && currentOutputCount >= maxResults)
                        {
                            break;
                        }
						EBillPayment ObjBillPayment = new EBillPayment();
                        ObjBillPayment.SetConfig("EnforceMaxLength=False");
                        ObjBillPayment.SetXML(objSearch.GetXMLbyIndex(i));
						// Clearing ctx per record keeps one payment's values out of the next push.
						ctx.Clear(null);

                        // Since && binds tighter than ||, this reads as (applyto with at least one
                        // applied-to entry) or transaction. The comparison is case-sensitive, so
                        // any other value emits nothing and leaves the count unchanged.
                        if (ctx.GetInput("outputitem").Equals("applyto") && ObjBillPayment.GetAppliedToRetCount() > 0 ||
                            (ctx.GetInput("outputitem").Equals("transaction")))
                        {
                            currentOutputCount++;
                            // The token is the running count, for example '7' on the seventh row.
                            // It is empty on the row that reaches maxResults and on every row once
                            // ResponseStatusCount is 0.
                            if (maxResults != currentOutputCount && objSearch.GetResponseStatusCount() != 0)
                            {
								// The label numbers records by position within the current page (i
								// + 1), not by the running count.
								PushBillPayment(ctx, ObjBillPayment, "BillPayment " + (i + 1), "" + currentOutputCount);
                            }
                            else
                            {
								PushBillPayment(ctx, ObjBillPayment, "BillPayment " + (i + 1), "");
                            }
                            
                        }
                    }

                    // With maxResults 0, a page that emits no rows also meets the equality and
                    // closes the connection. Otherwise the stored search stays registered for a
                    // later call.
                    if (maxResults == currentOutputCount || objSearch.GetResponseStatusCount() == 0) //already hit the max results we want, or nomore records to fetch
                    {
                        CloseQBConnection(ctx, objSearch, connectionGuid);
                    }
                }
                else
                {
                	// The cast relies on the fresh-search path having stored an EObjSearch under
                	// this guid.
                	objSearch = (EObjSearch)QBBase.connectionTable[connectionGuid];
			        // Resuming needs pagesize sent again and remaining responses on the stored
			        // search. Otherwise the connection closes and nothing is emitted.
			        if (pageSize > 0 && (objSearch.GetResponseStatusCount() > 0))
			        {
						if (maxResults > 0 && currentOutputCount >= maxResults)
						{
						  	CloseQBConnection(ctx, objSearch, connectionGuid);
						}
						else
						{
							// The token is the count already emitted, so rows@next=50 continues
							// numbering at 51. A non-numeric token makes int.Parse throw, which
							// sends control to the error path.
							String strLastOutputCount = ctx.GetInput("rows@next");
							currentOutputCount = int.Parse(strLastOutputCount);
							objSearch.GetNextPage();	
						}
					
						// Uses the same filter, cap and token rules as the first page. The cap
						// spans calls only if maxresults is resent.
						for (int i = 0; i < objSearch.GetCount(); i++)
					    {
							if (maxResults > 0 && currentOutputCount >= maxResults)
							{
							  	break;
							}
							EBillPayment ObjBillPayment = new EBillPayment();
                            ObjBillPayment.SetConfig("EnforceMaxLength=False");
                            ObjBillPayment.SetXML(objSearch.GetXMLbyIndex(i));
							ctx.Clear(null);
                            
                            if (ctx.GetInput("outputitem").Equals("applyto") && ObjBillPayment.GetAppliedToRetCount() > 0 ||
                                (ctx.GetInput("outputitem").Equals("transaction")))
                            {
                                currentOutputCount++;
                                if (maxResults != currentOutputCount && objSearch.GetResponseStatusCount() != 0)
                                {
                                    PushBillPayment(ctx, ObjBillPayment, "BillPayment " + (i + 1), "" + currentOutputCount);
                                }
                                else
                                {
                                    PushBillPayment(ctx, ObjBillPayment, "BillPayment " + (i + 1), "");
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
						// Also reached when pagesize is omitted on resume, since pageSize then
						// stays 0.
						CloseQBConnection(ctx, objSearch, connectionGuid);	
			        }
                }
            }
            catch (Exception e)
            {
                // Every failure, including the routing RSBExceptions above, is captured so cleanup
                // happens in one place.
                ex = e;
            }
            finally
            {
                if (ex != null)
                {
                   	// Uses the overload without a guid. If the resume path had already run,
                   	// objSearch is the stored object.
                   	CloseQBConnection(ctx, objSearch);
                    // The original exception is flattened to text and wrapped, so callers only
                    // ever see DataAccessException from Exec.
                    throw new DataAccessException(RSBUtils.ExceptionToString(ex));
                }
            }
        }  
   }
}
