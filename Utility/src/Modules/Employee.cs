/*
 * Holds one employee's details as plain settable values: names, department, contact numbers,
 * identity and employment dates. The class has no logic; dates are kept as strings and are not
 * parsed or validated.
 */
using System;

namespace Utility.Modules
{
    public class Employee
    {
        public Employee()
        {

        }

        /// <summary>
        /// String fields start as empty strings, not null, so readers can use them without null
        /// checks.
        /// </summary>
        private string name = String.Empty;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }




        private string jobNumber = String.Empty;

        public string JobNumber
        {
            get { return jobNumber; }
            set { jobNumber = value; }
        }




        private string deptCodeRule = string.Empty;

        public string DeptCodeRule
        {
            get { return deptCodeRule; }
            set { deptCodeRule = value; }
        }



        private string deptName = string.Empty;

        public string DeptName
        {
            get { return deptName; }
            set { deptName = value; }
        }


        private string idCard = String.Empty;
        public string IDCard
        {
            get { return idCard; }
            set { idCard = value; }
        }


        /// <summary>
        /// Stored as text; no format is enforced, so any string is accepted.
        /// </summary>
        private string birthday = String.Empty;

        public string Birthday
        {
            get { return birthday; }
            set { birthday = value; }
        }


        /// <summary>
        /// Defaults to 1; the class puts no limit on which numbers are allowed.
        /// </summary>
        private int sex = 1;

        public int Sex
        {
            get { return sex; }
            set { sex = value; }
        }



        private string positionName = String.Empty;
        public string PositionName
        {
            get { return positionName; }
            set { positionName = value; }
        }


        private string tel = String.Empty;

        public string Tel
        {
            get { return tel; }
            set { tel = value; }
        }


        private string officeTel = String.Empty;

        public string OfficeTel
        {
            get { return officeTel; }
            set { officeTel = value; }
        }



        private string empTypeName = string.Empty;
        public string EmpTypeName
        {
            get { return empTypeName; }
            set { empTypeName = value; }
        }

        private string jobGradeName = string.Empty;

        public string JobGradeName
        {
            get { return jobGradeName; }
            set { jobGradeName = value; }
        }



        /// <summary>
        /// Check-in and check-out dates are strings like the birthday, so ordering or comparing
        /// them depends on the format callers choose.
        /// </summary>
        private string checkInDate = String.Empty;
        public string CheckInDate
        {
            get { return checkInDate; }
            set { checkInDate = value; }
        }


        private string status = String.Empty;
        public string Status
        {
            get { return status; }
            set { status = value; }
        }


        private string checkOutDate = String.Empty;
        public string CheckOutDate
        {
            get { return checkOutDate; }
            set { checkOutDate = value; }
        }


        private string checkOutType = String.Empty;
        public string CheckOutType
        {
            get { return checkOutType; }
            set { checkOutType = value; }
        }



        private string creator = string.Empty;

        public string Creator
        {
            get { return creator; }
            set { creator = value; }
        }



        private string editor = String.Empty;

        public string Editor
        {
            get { return editor; }
            set { editor = value; }
        }



        /// <summary>
        /// Starts true for a newly built object; nothing in this class sets it false, so callers
        /// must clear it themselves.
        /// </summary>
        private bool isNew =true;

        public bool IsNew
        {
            get { return isNew; }
            set { isNew = value; }
        }
    }
}
