/*
 * The base of the employee operations: an employee's inputs and outputs, copying them onto an
 * EEmployee and pushing it back.
 */
using System;
using System.Linq;
using nsoftware.InQB;

namespace MelmeTro
{
    public abstract class EmployeeBase : QBBase
    {
        public static String OutEmplInfo = "<output name='id' desc='The employee ID.'/><output name='editsequence' desc='The edit sequence QuickBooks assigned.'/>"
            + "<output name='firstname' desc='The first name.'/><output name='lastname' desc='The last name.'/><output name='phone' desc='The phone number.'/>"
            + "<output name='email' desc='The email address.'/><output name='hireddate' desc='The date of hire.'/><output name='address_*' desc='The employee address.'/>"
            + "<output name='customfield:*' desc='The custom fields.'/>";

        /// <summary>
        /// There are five pairs plus six address rows, 11 in all. The same table drives both
        /// GetData and PushEmployee, so every input here is also an output.
        /// </summary>
        private static readonly String[,] EmployeeFields = Table(new[] { "firstname", "FirstName", "lastname", "LastName", "phone", "Phone", "email", "Email", "hireddate", "HiredDate" }
            .Concat(AddressFields("address", "EmployeeAddress")).ToArray());

        protected String GetInEmplInfo()
        {
            return "<input name='firstname' desc='The first name.'/><input name='lastname' desc='The last name.'/><input name='phone' desc='The phone number.'/>"
                + "<input name='email' desc='The email address.'/><input name='hireddate' desc='The date of hire (ex: 2011-01-01).'/>"
                + "<input name='address_*' desc='A part of the employee address: addr1, addr2, city, state, postalcode or country.'/>";
        }

        protected void GetData(RSBContext ctx, EEmployee employee)
        {
            // This loop copies hireddate as given, and the next line then overwrites it. The order
            // matters: if the lines were swapped, the raw value would win over the normalized one.
            for (int i = 0; i < EmployeeFields.GetLength(0); i++) employee.Set(EmployeeFields[i, 1], ctx.GetInput(EmployeeFields[i, 0]));
            // NormalizeDate gives yyyy-MM-dd, or null when hireddate is empty.
            employee.Set("HiredDate", NormalizeDate(ctx.GetInput("hireddate")));
        }

        /// <summary>
        /// No line kinds are passed, so one item titled "Employee " plus the id is pushed whatever
        /// outputitem says.
        /// </summary>
        protected void PushEmployee(RSBContext ctx, EEmployee employee) { PushRecord(ctx, employee, "Employee", null, EmployeeFields); }
    }
}
