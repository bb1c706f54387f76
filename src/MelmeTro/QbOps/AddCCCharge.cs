/*
 * Records a credit card charge through an ECCCharge control and describes the operation's inputs
 * and outputs as an rsb:info string. Exec opens the connection, reads the charge data from the
 * context, and logs the request, in that order, before choosing one of two output paths from the
 * writetofile input; the connection is closed on every exit path.
 */
using System;
using DataAccess;
using nsoftware.InQB;

namespace MelmeTro.QbOps
{
    ///<summary>
    ///Adds a Credit card charge in QuickBooks.
    ///</summary>
    
    public class  AddCCCharge : CCChargeBase, RSBOperation {    
		public void Exec(RSBContext ctx) {
            ECCCharge cCChargeCtl = new ECCCharge();
			try {
				OpenQBConnection(ctx, cCChargeCtl);
				GetData(ctx, cCChargeCtl);
                
				LogRequest(ctx, cCChargeCtl);

                bool writeToFile = StringHelper.IsTrue(ctx.GetInput("writetofile"));
                if (!writeToFile) {
                    cCChargeCtl.Add();
                    UpdateCustomFields(ctx, cCChargeCtl);
					PushCCCharge(ctx, cCChargeCtl);
				}
				else {  //output the request document
                    cCChargeCtl.Config("FullRequest=True");
                    WriteToFile(ctx, cCChargeCtl.GetCCChargeListXml());
				}
			}
			finally {
				// Runs even when a step throws, so a connection opened inside the try block is
				// always released.
				CloseQBConnection(ctx, cCChargeCtl);
			}
		}

		public string Info() {
			InfoBuilder info = new InfoBuilder(); 
			info.Append("<rsb:info             desc='Adds a Credit card charge in QuickBooks.'>");
			info.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");   
			info.Append(QBBase.NS);
			info.Append(QBBase.QBBasic);
			info.Append(QBBase.InWriteToFile);
			info.Append(this.GetInCCChargeInfo());
            info.Append(OutCCChargeInfo);
			// The appended pieces sit inside one rsb:info element, so the closing tag must stay
			// the last append.
			info.Append("</rsb:info>");
			
			String infoString = info.ToString();
			return infoString;
		}
		
		
		
		/// <summary>
		/// Always returns 0 for this operation.
		/// </summary>
		protected internal override int GetJobType() {
			int jobType = 0;
			return jobType;
		}
	}
}
