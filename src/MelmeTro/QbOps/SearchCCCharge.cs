/*
 * Searches QuickBooks credit card charges through an nsoftware.InQB search object. It filters by
 * reference number, payee, account, transaction and modified date ranges, and paid status, then
 * pushes each match into the operation context. Exec either runs a fresh search and stores the
 * search object in QBBase.connectionTable under connectionguid, or, given rows@next with a
 * registered guid, pulls the next page from that stored object. While more results can follow,
 * emitted rows carry the running output count as their continuation token. The connection closes
 * when the count equals maxResults or no responses remain, Info lists the accepted inputs, and any
 * error closes the connection before being rethrown as a DataAccessException.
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
    /// For a new search Exec calls OpenQBConnection, SearchTx, LogSearch, Search and PushCCCharge
    /// in that order, and CloseQBConnection wherever the connection ends.
    /// </summary>
    public class SearchCCCharge : CCChargeBase, RSBOperation
    {
        #region RSBOperation Members
        /// <summary>
        /// Example with pagesize=25 and maxresults=60 on QBXML 5 or later: the first call emits
        /// rows tokened 1 to 25. A call with rows@next=25 and the same guid emits 26 to 50. A third
        /// call emits 51 to 60, leaves row 60 untokened and closes the connection, provided
        /// pagesize and maxresults are resent each time.
        /// </summary>
        public void Exec(RSBContext ctx)
        {
            int currentOutputCount = 0;
         	// Only the combination of token and guid, checked below, decides between resume and a
         	// new search.
         	String nextToken  = ctx.GetInput("rows@next");
            String connectionGuid  = ctx.GetInput("connectionguid");
            Exception ex = null;
			// A fresh object is made per call and overwritten on resume by the stored one. The
			// error path closes whichever is current.
			EObjSearch objSearch = new EObjSearch();
            try
            {
                int maxResults = 0;
                int pageSize = 0;
                string qbXmlVersion = ctx.GetInput("qbxmlversion");

                String strMaxResults = ctx.GetInput("maxresults");
                String strPageSize = ctx.GetInput("pagesize");

                if (!RSBUtils.HasNoValue(strPageSize))
                {
                    try
                    {
                        // Narrowed to int after GetAsLong. A failure is rethrown with a fixed
                        // message and then wrapped once more by the outer catch.
                        pageSize = (int)RSBUtils.GetAsLong(strPageSize);
                    }
                    catch (Exception e)
                    {
                        throw new DataAccessException("A non-integral value was specified for PageSize, which must be an integer.");
                    }
                }
                
                //Setting PageSize to 0 if the QBXML version is 3.0 or 4.0 as they are not supported
                double qbxmlver = ToDouble(qbXmlVersion);
                // Below version 5 paging is disabled. Because maxResults is only read when
                // pageSize > 0, it stays 0 too, so the emit loop imposes no cap and only SearchTx
                // sees the maxresults text.
                if (qbxmlver < 5)
                    pageSize = 0;

                if (pageSize > 0)
                {
                    if (!RSBUtils.HasNoValue(strMaxResults))
                    {
                        maxResults = (int)(RSBUtils.GetAsLong(strMaxResults));
                    }

                    // Example: pagesize=25 with maxresults=60 or none sets a 25-row page limit,
                    // while maxresults=10 sets none and the loop stops after 10 rows.
                    if (maxResults <= 0 || maxResults > pageSize)
                    {
                        objSearch.SetMaxReturned_2(pageSize);
                    }
                }
         
                bool doSearch = true;
                // Resume requires a token, a guid, and that guid already present in
                // connectionTable.
                if (!(RSBUtils.HasNoValue(nextToken) || RSBUtils.HasNoValue(connectionGuid) ||
                    !QBBase.connectionTable.ContainsKey(connectionGuid)))
                {
                    doSearch = false;
                }
                else
                {
                    // A token whose guid is absent or unregistered is refused instead of quietly
                    // restarting from the first page.
                    if (!RSBUtils.HasNoValue(nextToken))
                    {
                        throw new RSBException("500","Unable to retrieve next page of results from a closed connection.");                   
                    }

                    // The token is empty here, so this fires only for a new search reusing a
                    // registered guid, which keeps a live stored search from being replaced.
                    if (!(RSBUtils.HasNoValue(connectionGuid) ||
                        (!QBBase.connectionTable.ContainsKey(connectionGuid))))
                    {
                        throw new RSBException("500","Attempted to retrieve next page of results without a starting point.");
                    }
                }

                if (doSearch) 
                {
                	// Registered before opening, so resume calls and the close paths find it under
                	// this guid.
                	QBBase.connectionTable.Add(connectionGuid, objSearch);
                	OpenQBConnection(ctx, objSearch, connectionGuid);
					objSearch.SetObjectType_1(11); // Proper type for searching CCCharge
					
                    String refNum			= ctx.GetInput("referencenumber");
                    String payeeName		= ctx.GetInput("payeename");
                    String payeeID			= ctx.GetInput("payeeid");
                    String	accountName		= ctx.GetInput("accountname");
                    String	accountID		= ctx.GetInput("accountid");
                    // The deprecated startdate and enddate give defaults that starttxndate and
                    // endtxndate replace when they have a value.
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

                    // One SearchTx call applies the reference, payee, account, date and
                    // modified-date filters. Here the account parameters come from accountname and
                    // accountid.
                    SearchTx(ctx, objSearch, refNum, payeeName, payeeID, accountName, accountID, startTxnDate,
                        endTxnDate, startModTime, endModTime, strMaxResults);
                    objSearch.SetIngoreItemLineDetail(false);
                    
                    // Lower-casing lets ALL, Paid or UNPAID match the comparisons below.
                    String paidStatus = ctx.GetInput("paidstatus").ToLower();
                    
                    // The status codes map as all→1, paid→2, unpaid→3, and any other text→0.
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
                    
                  
                    // A given ispaid overrides paidstatus: true, t or 1 gives 2, and false, f or 0
                    // gives 3. The match is case-sensitive, so 'True' or 'yes' leaves the
                    // paidstatus choice in place.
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
                    // Applied once more after every other setting, so the page limit is the last
                    // one set before Search.
                    if (pageSize > 0)
                    {
                        if (maxResults <= 0 || maxResults > pageSize)
                        {
                            objSearch.SetMaxReturned_2(pageSize);
                        }
                    }
                    
                    objSearch.Search();
                    // The cap is tested before each record is loaded, so no more than maxResults
                    // rows are emitted when a cap is in force.
                    for (int i = 0; i < objSearch.GetCount(); i++)
                    {
                        if (maxResults > 0 && currentOutputCount >= maxResults)
                        {
                            break;
                        }
						ECCCharge ObjCCCharge = new ECCCharge();
                        ObjCCCharge.SetConfig("EnforceMaxLength=False");
                        ObjCCCharge.SetXML(objSearch.GetXMLbyIndex(i));
						// Cleared per record so one charge's values do not carry into the next
						// push.
						ctx.Clear(null);

                        // Each of the two line-oriented modes emits a charge only when the record
                        // reports a nonzero count for its line collection, and 'transaction'
                        // always emits. Unknown or differently cased values emit nothing and do
                        // not advance the count.
                        if ((ctx.GetInput("outputitem").Equals("lineitem") && ObjCCCharge.GetItemLineRetCount() > 0) ||
                            (ctx.GetInput("outputitem").Equals("expenseitem") && ObjCCCharge.GetExpenseLineRetCount() > 0) ||
                            (ctx.GetInput("outputitem").Equals("transaction")))
                        {
                            currentOutputCount++;
                            // The token is the running count. It is blank on the row that hits
                            // maxResults and on every row when ResponseStatusCount is 0, which
                            // tells the caller there is no next page.
                            if (maxResults != currentOutputCount && objSearch.GetResponseStatusCount() != 0)
                            {
								PushCCCharge(ctx, ObjCCCharge, ""+ currentOutputCount);
                            }
                            else
                            {
                                PushCCCharge(ctx, ObjCCCharge, ""); 
                            }
                        }
                    }

                    // When neither holds, the stored search stays open and registered for the next
                    // call.
                    if (maxResults == currentOutputCount || objSearch.GetResponseStatusCount() == 0) //already hit the max results we want, or nomore records to fetch
                    {
                        CloseQBConnection(ctx, objSearch, connectionGuid);
                    }
                }
                else
                {
                	// The cast depends on the fresh-search path having stored an EObjSearch under
                	// this guid.
                	objSearch = (EObjSearch)QBBase.connectionTable[connectionGuid];
			        // pagesize must be resent on resume, and the stored search must still report
			        // responses.
			        if (pageSize > 0 && (objSearch.GetResponseStatusCount() > 0))
			        {
						if (maxResults > 0 && currentOutputCount >= maxResults)
						{
						  	CloseQBConnection(ctx, objSearch, connectionGuid);
						}
						else
						{
							// rows@next is the count emitted so far, so a value of 25 continues
							// numbering at 26. A non-numeric token makes int.Parse throw and
							// routes to the error path.
							String strLastOutputCount = ctx.GetInput("rows@next");
							currentOutputCount = int.Parse(strLastOutputCount);
							objSearch.GetNextPage();	
						}
						
						// Uses the same cap, filter and token rules as the first page. The cap
						// works across calls only if maxresults is resent.
						for (int i = 0; i < objSearch.GetCount(); i++)
					    {
							if (maxResults > 0 && currentOutputCount >= maxResults)
							{
							  	break;
							}
							ECCCharge ObjCCCharge = new ECCCharge();
                            ObjCCCharge.SetConfig("EnforceMaxLength=False");
                            ObjCCCharge.SetXML(objSearch.GetXMLbyIndex(i));
							ctx.Clear(null);
                            
                            if ((ctx.GetInput("outputitem").Equals("lineitem") && ObjCCCharge.GetItemLineRetCount() > 0) ||
                                (ctx.GetInput("outputitem").Equals("expenseitem") && ObjCCCharge.GetExpenseLineRetCount() > 0) ||
                                (ctx.GetInput("outputitem").Equals("transaction")))
                            {
                                currentOutputCount++;
                                if (maxResults != currentOutputCount && objSearch.GetResponseStatusCount() != 0)
                                {
									PushCCCharge(ctx, ObjCCCharge, ""+ currentOutputCount);
                                }
                                else
                                {
                                    PushCCCharge(ctx, ObjCCCharge, ""); 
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
						// Taken when pagesize was not resent or no responses remain, closing the
						// connection without emitting rows.
						CloseQBConnection(ctx, objSearch, connectionGuid);	
			        }
                }
            }
            catch (Exception e)
            {
                // Captures every failure, including the routing RSBExceptions, so cleanup runs in
                // one place.
                ex = e;
            }
            finally
            {
                if (ex != null)
                {
                   	// Closes through the overload without a guid, then wraps the text form of the
                   	// original error in a DataAccessException.
                   	CloseQBConnection(ctx, objSearch);
                    throw new DataAccessException(RSBUtils.ExceptionToString(ex));
                }
            }
        }


        /// <summary>
        /// Builds the rsb:info descriptor by concatenating markup: the description, the NS and
        /// QBBasic fragments, one input element per parameter, and OutCCChargeInfo before the
        /// closing tag.
        /// </summary>
        public string Info()
        {
        	StringBuilder content 	= new StringBuilder();
            content.Append("<rsb:info                        ");
            content.Append(    "desc='Searches CCCharges in QuickBooks by ref number, transaction dates, paid status, account name, and/or payee name.'>");
            content.Append(NS);
            content.Append(QBBasic);
            content.Append("<input name='referencenumbermatchtype' desc='Type of match to perform on reference number.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
            content.Append("<input name='referencenumber'    desc='The CCCharge reference number.' />");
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
            // Exec lower-cases this value, so the upper-case names listed here match.
            content.Append("<input name='paidstatus'         desc='Limits the search to paid or unpaid transactions only. Possible values to be entered: ALL, PAID, UNPAID.' default = 'ALL'/>");
            // In Exec a recognised ispaid value takes precedence over paidstatus.
            content.Append("<input name='ispaid'              desc='Alternative method of specifying the paid status. Insert true, t, 1, false, f, or 0.'/>");
            content.Append("<input name='includelineitems'   desc='Whether or not to include line items in the response. Set to either true or false.' default='true'/>");
            // Exec resets this to 0 when qbxmlversion is below 5.
            content.Append("<input name='pagesize'           desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
            content.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
            // Send back the token carried by the last row of the previous call.
            content.Append("<input name='rows@next'          desc='Token identifying the next set of results.'/>");
            content.Append("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
            content.Append(OutCCChargeInfo);
            content.Append("</rsb:info>");

            return content.ToString();
        }

        #endregion
    }
}
