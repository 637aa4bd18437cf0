/*
 * Builds SQL query text for a set of bill and single-form configuration tables; none of the code
 * here runs any SQL, so callers execute the returned strings themselves. Each table class has two
 * static Select overloads. One appends caller-supplied clause fragments after a match-all
 * condition. The other picks a filter depending on which codes are blank, and quotes the values
 * through the shared EscapeSqlValue helper. The field classes pass Update and ClearCustomSetField
 * on to SQLGlobal, and SQLFactory creates a table class from its name.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Runtime.Remoting;

namespace SQLPUB
{
	/// <summary>
	/// Common base type, so SQLFactory can return any of the table classes as one type and they can
	/// share the quoting helper.
	/// </summary>
	public abstract class SQLBase
	{
	    protected string SqlStr = "";

	    /// <summary>
	    /// Makes a value fit inside a '...' SQL literal by trimming outer whitespace and doubling
	    /// each single quote. For example, " O'Neil " becomes O''Neil. A null value throws
	    /// NullReferenceException from Trim, so callers must pass empty strings rather than null.
	    /// </summary>
	    protected static string EscapeSqlValue(string value)
	    {
	        return value.Trim().Replace("'", "''");
	    }
	}

	/// <summary>
	/// Sys_BillMasterInfo 单据表头配置
	/// </summary>
	public class SQLBase_BillMasterInfo: SQLBase
	{
       /// <summary>
       /// Joins the fragments in list order with no separator, so each fragment must carry its own
       /// leading connector and spacing, for example " and CompanyCode='01'". The fragments are
       /// inserted as given, without EscapeSqlValue. An empty list leaves only "Where 1=1 ", which
       /// matches every row.
       /// </summary>
       public static string Select(System.Collections.Generic.IList<string> WhereStr)
		{
			string NewWhereClass = "";
			for(int i=0; i<WhereStr.Count; i++)
			{
				NewWhereClass = NewWhereClass + WhereStr[i].ToString();
			}

            // The constant 1=1 condition lets the first fragment start with "and" like the rest,
            // so the loop never needs to special-case position.
            string sqlTxt = "Select * " +
                            "From Sys_BillMasterInfo " +
                            "Where 1=1 " + NewWhereClass;

            return sqlTxt;
		}

        /// <summary>
        /// Chooses one of four queries from which arguments are blank after Trim, so a
        /// whitespace-only code counts as absent. For example, ("01", " ") takes the company-only
        /// branch and yields Where CompanyCode ='01'. Null arguments throw at the first Trim.
        /// </summary>
        public static string Select(string Company, string modulecode)
        {
            // The both-blank case is tested first; the later single-blank branches rely on having
            // ruled it out.
            if (Company.Trim().Length == 0 && modulecode.Trim().Length == 0)
            {
                return "Select * From Sys_BillMasterInfo ";
            }
            else if (modulecode.Trim().Length == 0)
            {
                return "Select * From Sys_BillMasterInfo Where CompanyCode ='" + EscapeSqlValue(Company) + "'";
            }
            else if (Company.Trim().Length == 0)
            {
                return "Select * From Sys_BillMasterInfo Where ModuleCode ='" + EscapeSqlValue(modulecode) + "'";
            }
            else
            {
                return "Select * From Sys_BillMasterInfo Where CompanyCode ='" + EscapeSqlValue(Company) + "' and ModuleCode='" + EscapeSqlValue(modulecode) + "'";
            }
        }
	}

	/// <summary>
	/// Sys_BillMasterField
	/// </summary>
	public class SQLBase_BillMasterField: SQLBase
	{
		/// <summary>
		/// Same fragment concatenation as the info classes, but with a fixed Order By appended
		/// after the fragments. A fragment must therefore not add its own ORDER BY clause.
		/// </summary>
		public static string Select(System.Collections.Generic.IList<string> WhereStr)
		{
			string NewWhereClass = "";
			for(int i=0; i<WhereStr.Count; i++)
			{
				NewWhereClass = NewWhereClass + WhereStr[i].ToString();
			}

            // Ordering by ModuleCode then ShowSequence groups rows per module and keeps each group
            // in display order.
            string sqlTxt = "Select * " +
                            "From Sys_BillMasterField " +
                            "Where 1=1 " + NewWhereClass +
								" Order By ModuleCode,ShowSequence";

            return sqlTxt;
		}
        /// <summary>
        /// 得到单据表头字段配置
        /// </summary>
        /// <param name="Company">公司代码</param>
        /// <returns></returns>
        public static string Select(string Company, string modulecode)
        {
            // Blank tests use Trim, so " " behaves like "" and returns the unfiltered,
            // module-grouped list.
            if (Company.Trim().Length == 0 && modulecode.Trim().Length == 0)
            {
                return "Select * From Sys_BillMasterField"+
				       " Order By ModuleCode,ShowSequence";
            }
            else if (modulecode.Trim().Length == 0)
            {
                // With only a company filter the order is ShowSequence alone, so rows from
                // different modules can interleave when their sequence numbers overlap.
                return "Select * From Sys_BillMasterField Where CompanyCode =" + "'" + EscapeSqlValue(Company) + "'"+
					    " Order By ShowSequence";
            }
            else if (Company.Trim().Length == 0)
            {
                // Only the module filter applies here; rows from all companies for that module
                // come back mixed, sorted only by ShowSequence.
                return "Select * From Sys_BillMasterField Where ModuleCode ='" + EscapeSqlValue(modulecode) + "'"+
					   " Order By ShowSequence";
            }
            else
            {//单据代码和公司代码都不为空
                return "Select * From Sys_BillMasterField Where CompanyCode =" + "'" + EscapeSqlValue(Company) + "' and ModuleCode='" + EscapeSqlValue(modulecode) + "'"+
					" Order By ShowSequence ";
            }
        }

        /// <summary>
        /// Passes all arguments unchanged to SQLGlobal.GetSaveFieldSql and adds no table name of
        /// its own. The statement returned is therefore whatever that helper builds from these
        /// values and the row.
        /// </summary>
        public static string Update(string moduleCode, string companyID, bool isDefaultSet, string operatorID, DataRow row)
		{
            return SQLGlobal.GetSaveFieldSql(moduleCode, companyID, isDefaultSet, operatorID, row);
		}

        /// <summary>
        /// Delegates to SQLGlobal.ClearCustomSetField with the same argument list as Update. The
        /// detail, grandson and single field classes use the identical call.
        /// </summary>
        public static string ClearCustomSetField(string moduleCode, string companyID, bool isDefaultSet, string operatorID, DataRow row)
        {
            return SQLGlobal.ClearCustomSetField(moduleCode, companyID, isDefaultSet, operatorID, row);
        }
	}

	/// <summary>
	/// Sys_BillDetailInfo
	/// </summary>

	public class SQLBase_BillDetailInfo: SQLBase
	{
		/// <summary>
		/// Builds the same match-all query shape as the master info class, with no ordering, so row
		/// order is left to the database.
		/// </summary>
		public static string Select(System.Collections.Generic.IList<string> WhereStr)
		{
			string NewWhereClass = "";
			for(int i=0; i<WhereStr.Count; i++)
			{
				NewWhereClass = NewWhereClass + WhereStr[i].ToString();
			}

            string sqlTxt = "Select * " +
                            "From Sys_BillDetailInfo " +
                            "Where 1=1 " + NewWhereClass;

            return sqlTxt;
		}
        /// <summary>
        /// Uses the same four-way blank test as the master info version, against
        /// Sys_BillDetailInfo.
        /// </summary>
        public static string Select(string Company, string modulecode)
        {
            if (Company.Trim().Length == 0 && modulecode.Trim().Length == 0)
            {
                return "Select * From Sys_BillDetailInfo ";
            }
            else if (modulecode.Trim().Length == 0)
            {
                return "Select * From Sys_BillDetailInfo Where CompanyCode ='" + EscapeSqlValue(Company) + "'";
            }
            else if (Company.Trim().Length == 0)
            {
                return "Select * From Sys_BillDetailInfo Where ModuleCode ='" + EscapeSqlValue(modulecode) + "'";
            }
            else
            {
                return "Select * From Sys_BillDetailInfo Where CompanyCode ='" + EscapeSqlValue(Company) + "' and ModuleCode='" + EscapeSqlValue(modulecode) + "'";
            }
        }
	}

	/// <summary>
	/// Sys_BillDetailField
	/// </summary>
	public class SQLBase_BillDetailField: SQLBase
	{
		/// <summary>
		/// Fragments go between "Where 1=1 " and the fixed Order By ModuleCode,ShowSequence suffix.
		/// </summary>
		public static string Select(System.Collections.Generic.IList<string> WhereStr)
		{
			string NewWhereClass = "";
			for(int i=0; i<WhereStr.Count; i++)
			{
				NewWhereClass = NewWhereClass + WhereStr[i].ToString();
			}

            string sqlTxt = "Select * " +
                            "From Sys_BillDetailField " +
                            "Where 1=1 " + NewWhereClass +
								" Order By ModuleCode,ShowSequence";

            return sqlTxt;
		}
        /// <summary>
        /// 得到单据表体字段配置
        /// </summary>
        /// <param name="Company">公司代码</param>
        /// <returns></returns>
        public static string Select(string Company, string modulecode)
        {
            // When neither code is given, rows are grouped by module before sequence; the filtered
            // branches below sort by ShowSequence only.
            if (Company.Trim().Length == 0 && modulecode.Trim().Length == 0)
            {
                return "Select * From Sys_BillDetailField"+
				       " Order By ModuleCode,ShowSequence";
            }
            else if (modulecode.Trim().Length == 0)
            {
                return "Select * From Sys_BillDetailField Where CompanyCode =" + "'" + EscapeSqlValue(Company) + "'"+
					    " Order By ShowSequence";
            }
            else if (Company.Trim().Length == 0)
            {
                return "Select * From Sys_BillDetailField Where ModuleCode ='" + EscapeSqlValue(modulecode) + "'"+
					   " Order By ShowSequence";
            }
            else
            {//单据代码和公司代码都不为空
                return "Select * From Sys_BillDetailField Where CompanyCode =" + "'" + EscapeSqlValue(Company) + "' and ModuleCode='" + EscapeSqlValue(modulecode) + "'"+
					" Order By ShowSequence ";
            }
        }

		/// <summary>
		/// Uses the same SQLGlobal save helper as the master field class, so the table-specific
		/// part of the statement depends on the arguments and the row passed in.
		/// </summary>
		public static string Update(string moduleCode, string companyID, bool isDefaultSet, string operatorID, DataRow row)
		{
            return SQLGlobal.GetSaveFieldSql(moduleCode,companyID,isDefaultSet,operatorID, row);
		}

        public static string ClearCustomSetField(string moduleCode, string companyID, bool isDefaultSet, string operatorID, DataRow row)
        {
            return SQLGlobal.ClearCustomSetField(moduleCode, companyID, isDefaultSet, operatorID, row);
        }
	}

	/// <summary>
	/// Sys_BillGrandsonInfo
	/// </summary>

	public class SQLBase_BillGrandsonInfo: SQLBase
	{
		/// <summary>
		/// Grandson-level info query, built by plain concatenation after the match-all condition,
		/// with no ordering.
		/// </summary>
		public static string Select(System.Collections.Generic.IList<string> WhereStr)
		{
			string NewWhereClass = "";
			for(int i=0; i<WhereStr.Count; i++)
			{
				NewWhereClass = NewWhereClass + WhereStr[i].ToString();
			}

            string sqlTxt = "Select * " +
                            "From Sys_BillGrandsonInfo " +
                            "Where 1=1 " + NewWhereClass;

            return sqlTxt;
		}

        /// <summary>
        /// Blank-after-Trim rules decide the filter here exactly as in the other info classes.
        /// </summary>
        public static string Select(string Company, string modulecode)
        {
            if (Company.Trim().Length == 0 && modulecode.Trim().Length == 0)
            {
                return "Select * From Sys_BillGrandsonInfo ";
            }
            else if (modulecode.Trim().Length == 0)
            {
                return "Select * From Sys_BillGrandsonInfo Where CompanyCode ='" + EscapeSqlValue(Company) + "'";
            }
            else if (Company.Trim().Length == 0)
            {
                return "Select * From Sys_BillGrandsonInfo Where ModuleCode ='" + EscapeSqlValue(modulecode) + "'";
            }
            else
            {
                return "Select * From Sys_BillGrandsonInfo Where CompanyCode ='" + EscapeSqlValue(Company) + "' and ModuleCode='" + EscapeSqlValue(modulecode) + "'";
            }
        }
	}

	/// <summary>
	/// Sys_BillGrandsonField
	/// </summary>
	public class SQLBase_BillGrandsonField: SQLBase
	{
		/// <summary>
		/// Same ordered fragment query as the other field classes, against Sys_BillGrandsonField.
		/// </summary>
		public static string Select(System.Collections.Generic.IList<string> WhereStr)
		{
			string NewWhereClass = "";
			for(int i=0; i<WhereStr.Count; i++)
			{
				NewWhereClass = NewWhereClass + WhereStr[i].ToString();
			}

            string sqlTxt = "Select * " +
                            "From Sys_BillGrandsonField " +
                            "Where 1=1 " + NewWhereClass +
								" Order By ModuleCode,ShowSequence";

            return sqlTxt;
		}
        /// <summary>
        /// 得到单据孙表字段配置
        /// </summary>
        /// <param name="Company">公司代码</param>
        /// <returns></returns>
        public static string Select(string Company, string modulecode)
        {
            // The two-code version follows the detail field pattern: module-grouped order only
            // when both codes are blank.
            if (Company.Trim().Length == 0 && modulecode.Trim().Length == 0)
            {
                return "Select * From Sys_BillGrandsonField"+
				       " Order By ModuleCode,ShowSequence";
            }
            else if (modulecode.Trim().Length == 0)
            {
                return "Select * From Sys_BillGrandsonField Where CompanyCode =" + "'" + EscapeSqlValue(Company) + "'"+
					    " Order By ShowSequence";
            }
            else if (Company.Trim().Length == 0)
            {
                return "Select * From Sys_BillGrandsonField Where modulecode ='" + EscapeSqlValue(modulecode) + "'"+
					   " Order By ShowSequence";
            }
            else
            {//单据代码和公司代码都不为空
                return "Select * From Sys_BillGrandsonField Where CompanyCode =" + "'" + EscapeSqlValue(Company) + "' and ModuleCode='" + EscapeSqlValue(modulecode) + "'"+
					" Order By ShowSequence ";
            }
        }

		/// <summary>
		/// Forwards to the shared save-SQL helper, just as the master and detail field classes do.
		/// </summary>
		public static string Update(string moduleCode, string companyID, bool isDefaultSet, string operatorID, DataRow row)
		{
            return SQLGlobal.GetSaveFieldSql(moduleCode, companyID, isDefaultSet, operatorID, row);
		}

        public static string ClearCustomSetField(string moduleCode, string companyID, bool isDefaultSet, string operatorID, DataRow row)
        {
            return SQLGlobal.ClearCustomSetField(moduleCode, companyID, isDefaultSet, operatorID, row);
        }
		private const string ControlWidth_FieldName_Const = "ControlWidth";
        private const string ShowFlag_FiledName_Const = "ShowFlag";
        private const string ShowSequence_FieldName_Const = "ShowSequence";
        private const string MaxLength_FieldName_Const = "MaxLength";
        private const string CompanyCode_FieldName_Const = "CompanyCode";
        private const string ModuleCode_FieldName_Const = "ModuleCode";
        private const string ModuleDetail_FieldName_Const = "ModuleDetail";
        private const string FieldName_FieldName_Const = "FieldName";
        private const string ReadFlag_FieldName_Const = "ReadFlag";
        private const string ShowTitle_FieldName_Const = "ShowTitle";
        private const string CNFieldTitle_FieldName_Const = "CNFieldTitle";
        private const string TWFieldTitle_FieldName_Const = "TWFieldTitle";
        private const string ENFieldTitle_FieldName_Const = "ENFieldTitle";
        private const string JPFieldTitle_FieldName_Const = "JPFieldTitle";
        private const string KRFieldTitle_FieldName_Const = "KRFieldTitle";
	}


	/// <summary>
	/// Sys_SingleField
	/// </summary>
	public class SQLBase_SingleField: SQLBase
	{
		/// <summary>
		/// Fragment-based query over Sys_SingleField with the module-then-sequence ordering
		/// appended last.
		/// </summary>
		public static string Select(System.Collections.Generic.IList<string> WhereStr)
		{
			string NewWhereClass = "";
			for(int i=0; i<WhereStr.Count; i++)
			{
				NewWhereClass = NewWhereClass + WhereStr[i].ToString();
			}

            string sqlTxt = "Select * " +
                            "From Sys_SingleField " +
                            "Where 1=1 " + NewWhereClass +
								" Order By ModuleCode,ShowSequence";

            return sqlTxt;
		}

		/// <summary>
		/// Single-form fields are filtered by module code only, with no company parameter. A blank
		/// code returns all rows grouped by ModuleCode.
		/// </summary>
		public static string Select(string modulecode)
		{
			if (modulecode.Trim().Length == 0)
			{
				return "Select * From Sys_SingleField"+
					" Order By ModuleCode,ShowSequence";
			}
			else
			{//单据代码
				return "Select * From Sys_SingleField Where ModuleCode='" + EscapeSqlValue(modulecode) + "'"+
					" Order By ShowSequence ";
			}
		}

        /// <summary>
        /// Same delegation to SQLGlobal.GetSaveFieldSql as the bill field classes, even though this
        /// class's Select has no company filter.
        /// </summary>
        public static string Update(string moduleCode, string companyID, bool isDefaultSet, string operatorID, DataRow row)
		{
            return SQLGlobal.GetSaveFieldSql(moduleCode, companyID, isDefaultSet, operatorID, row);
		}

        public static string ClearCustomSetField(string moduleCode, string companyID, bool isDefaultSet, string operatorID, DataRow row)
        {
            return SQLGlobal.ClearCustomSetField(moduleCode, companyID, isDefaultSet, operatorID, row);
        }
	}

	/// <summary>
	/// Sys_SingleInfo
	/// </summary>
	public class SQLBase_SingleInfo: SQLBase
	{
		/// <summary>
		/// Unlike the other fragment overloads, this one adds no "Where 1=1" itself. The joined
		/// text goes to SQLGlobal.BecomeWhereStrInBeginWhere, and that helper's result is placed
		/// directly after the table name, so the WHERE keyword depends on the helper.
		/// </summary>
		public static string Select(System.Collections.Generic.IList<string> whereStr)
		{
			// String.Join with an empty separator concatenates exactly like the loops elsewhere.
			// Trim strips outer whitespace before the helper sees the text, and an empty list
			// gives an empty string.
			string whereClause = String.Join(String.Empty, whereStr).Trim();
			whereClause = SQLGlobal.BecomeWhereStrInBeginWhere(whereClause);
			// The format string leaves a space between the table name and the clause, and a
			// trailing space after it.
			string sqlTxt = string.Format("Select * From Sys_SingleInfo {0} ",
                    whereClause); 
            return sqlTxt;
		}

		/// <summary>
		/// A blank module code returns the whole table; otherwise the code is escaped and matched
		/// exactly.
		/// </summary>
		public static string Select(string modulecode)
		{
			if (modulecode.Trim().Length == 0)
			{
                return "Select * From Sys_SingleInfo ";
			}
			else
			{
                return "Select * From Sys_SingleInfo Where ModuleCode = '" + EscapeSqlValue(modulecode) + "'";
			}
		}
	}

	/// <summary>
	/// Sys_SingleDetailInfo
	/// </summary>

	public class SQLBase_SingleDetailInfo: SQLBase
	{
		/// <summary>
		/// Fragment query over Sys_SingleDetailInfo, with the same leading-connector requirement
		/// for each fragment and no ordering.
		/// </summary>
		public static string Select(System.Collections.Generic.IList<string> WhereStr)
		{
			string NewWhereClass = "";
			for(int i=0; i<WhereStr.Count; i++)
			{
				NewWhereClass = NewWhereClass + WhereStr[i].ToString();
			}

			string sqlTxt="Select * "+
                          "From Sys_SingleDetailInfo "+
						  "Where 1=1 " + NewWhereClass;

			return sqlTxt;
		}

		/// <summary>
		/// Filters by module code alone; whitespace-only input is treated as no filter.
		/// </summary>
		public static string Select(string modulecode)
		{
			if (modulecode.Trim().Length == 0)
			{
                return "Select * From Sys_SingleDetailInfo ";
			}
			else
			{			//单据代码
                return "Select * From Sys_SingleDetailInfo Where ModuleCode = '" + EscapeSqlValue(modulecode) + "'";
			}
		}
	}

    /// <summary>
    /// Creates table classes by name at run time, so code can choose a table class without
    /// referencing its type directly.
    /// </summary>
    public class SQLFactory
    {

        /// <summary>
        /// The name is prefixed with the SQLPUB namespace and looked up in the executing assembly,
        /// because the assembly name is null. An unknown name throws TypeLoadException. A type that
        /// is not derived from SQLBase fails the cast with InvalidCastException. The type also
        /// needs a public parameterless constructor, which the classes shown here get by default.
        /// </summary>
        public virtual SQLBase Factory(String ClassName)
        {
            return (SQLBase)Activator.CreateInstance(null, "SQLPUB." + ClassName).Unwrap();
        }

        /// <summary>
        /// Joins the parts with an underscore before lookup. For example, ("SQLBase",
        /// "BillMasterInfo") resolves to SQLPUB.SQLBase_BillMasterInfo. Both overloads are virtual,
        /// so a subclass can change how names are mapped to types.
        /// </summary>
        public virtual SQLBase Factory(String PartClassName, String TypeName)
        {
            return (SQLBase)Activator.CreateInstance(null, "SQLPUB." + PartClassName + "_" + TypeName).Unwrap();
        }
    }
}
