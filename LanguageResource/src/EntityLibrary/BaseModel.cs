/*
 * Base for entity types that can clone themselves and record whether they changed. T is the
 * concrete subclass, so Clone returns that type directly. ICloneable.Clone and Clone both go
 * through GetClone, which subclasses may override. IsModify and ModifyDTM are plain storage that
 * subclasses and list types set and read.
 */
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System;
using System.Xml.Linq;
using System.ComponentModel;

namespace LanguageResource.EntityLibrary
{
	/// <summary>
	/// BaseModel (抽象模型基类)<br/>
	/// </summary>
    [Serializable()]
    public abstract class BaseModel<T> : System.ICloneable 
                                             where T : BaseModel<T>
    {
        #region 业务方法

        object System.ICloneable.Clone()
        {
            return GetClone();
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected virtual object GetClone()
        {
            // Passes the whole instance to ObjectCloner; Clone then casts the result to T.
            return ObjectCloner.Clone(this);
        }

        public virtual T Clone()
        {
            return (T)GetClone();
        }

        #endregion
        #region Memmber Variables
        /// <summary>
        /// Subclass setters raise this flag on a real change, and the list base reads it to decide
        /// which entities get a new ModifyDTM.
        /// </summary>
        private bool _isModify;
        private DateTime? _modifyDTM;
        #endregion

        #region 业务属性

        /// <summary>
        /// Gets or sets IsModify
        /// </summary>
        public bool IsModify
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._isModify; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._isModify = value;
            }
        }

        /// <summary>
        /// Gets or sets ModifyDTM
        /// </summary>
        public DateTime? ModifyDTM
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._modifyDTM; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._modifyDTM = value;
            }
        }

        #endregion

        #region 加载数据库
        /// <summary>
        /// 加载默认值
        /// </summary>
        protected virtual void Data_Create()
        {
        }
        #endregion

        #region 持久化到数据库
        /// <summary>
        /// 持久化到数据库
        /// </summary>
        /// <param name="childElements"></param>
        public virtual void Save(XElement childElements)
        {
        }

        #endregion
    }
}
