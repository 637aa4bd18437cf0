/*
 * Base for typed entity collections built on CollectionBase, exposing its untyped inner List
 * through IList<T> members that cast to T. C is the concrete list type, so Clone can return it.
 * Update drives persistence: it first stamps ModifyDTM on every modified entity, then asks each
 * entity, in list order, to append itself to a shared XElement.
 */
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System;
using System.Xml.Linq;
using System.ComponentModel;


namespace LanguageResource.EntityLibrary
{
	///<summary>
	/// BaseModelList (抽象模型列表基类)<br/>
	/// </summary>

    [Serializable()]
    public abstract class BaseModelList<T,C> : System.Collections.CollectionBase, System.ICloneable, IList<T>
                                               where T : BaseModel<T>
    {
        #region 业务方法

        #region IList<T> 成员

        public virtual void Add(T t)
        {
            List.Add(t);
        }

        public virtual bool Contains(T t)
        {
            return List.Contains(t);
        }

        public virtual int IndexOf(T t)
        {
            return List.IndexOf(t);
        }

        public virtual void Insert(int index, T t)
        {
            List.Insert(index, t);
        }

        public virtual bool Remove(T t)
        {
            // Checks membership first so the result reports whether an item was actually removed;
            // with duplicates, only the first equal item goes.
            if (List.Contains(t))
            {
                List.Remove(t);
                return true;
            }
            return false;
        }

        public virtual T this[int index]
        {
            get
            {
                return (T)List[index];
            }
            set
            {
                List[index] = value;
            }
        }


        /// <summary>
        /// 移除某行
        /// </summary>
        /// <param name="index"></param>
        public virtual void RemoveItem(int index)
        {
            // The index is read outside the try, so an out-of-range index still throws; only a
            // failure in the removal itself is swallowed.
            T t = (T)List[index];
            try
            {
                List.Remove(t);
            }
            catch
            { }
        }

        /// <summary>
        /// 指定索引位置，获取数组
        /// </summary>
        /// <param name="t"></param>
        /// <param name="i"></param>
        public virtual void CopyTo(T[] t, int i)
        {
            if (i < 0) return;//索引小于零 -1 <0
            // A null array leaves nothing to copy into.
            if (t == null) return;
            // Copies every item into t, starting at index i: with 5 items and i = 3, items 0 to 4
            // go to t[3] to t[7].
            int len = List.Count;

            for (int col = 0; col < len; col++)
            {
                T p = (T)List[col];
                t[i + col] = p;
            }

        }

        public virtual IEnumerator<T> GetEnumerator()
        {
            // Each item is cast to T as it is yielded, so foreach over this list, as used by
            // Update, sees typed entities.
            foreach (T p in List)
            {
                yield return p;
            }
        }

        #endregion

        #region ICloneable 成员


        object System.ICloneable.Clone()
        {
            return GetClone();
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected virtual object GetClone()
        {
            return ObjectCloner.Clone(this);
        }

        public virtual C Clone()
        {
            // GetClone's result is cast to C, so a subclass has to pass its own type as C for this
            // cast to succeed.
            return (C)GetClone();
        }

        #endregion

        #endregion

        #region Memmber Variables
        /// <summary>
        /// Only stored here; none of the add, insert or remove members read it.
        /// </summary>
        private bool _isReadOnly;
        #endregion


        #region 属性

        /// <summary>
        /// Gets or sets IsReadOnly
        /// </summary>
        public bool IsReadOnly
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._isReadOnly; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this._isReadOnly = value; }
        }


        #endregion

        #region 方法

        #region 更新 修改时间、保存

        /// <summary>
        /// 更新 修改时间
        /// </summary>
        public virtual void UpdateModifyTime()
        {
            try
            {
                foreach (T entity in this)
                {
                    // Only entities flagged as modified get the current time, and IsModify itself
                    // stays set afterwards.
                    if (entity.IsModify)
                    {
                        entity.ModifyDTM = DateTime.Now;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region 保存

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="childElements"></param>
        public virtual void Update(XElement childElements)
        {
            try
            {
                // Times are stamped before any entity is saved, so every Save call sees the
                // updated ModifyDTM.
                UpdateModifyTime();//更新 修改时间

                foreach (T entity in this)
                {
                    // Each entity appends to the same parent element, so the output order follows
                    // the list order.
                    entity.Save(childElements);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #endregion


        #endregion
    }
}
