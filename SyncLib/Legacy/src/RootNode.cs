/*
 * Base root: a path fixed at construction, with equality and hashing by that path alone.
 */
using System;
using System.Collections.Generic;
using IO;
using Newtonsoft.Json;

namespace SyncLib
{
    public abstract class RootNode : IRootNode
    {

        public string Path
            {
            get;
            private set;
            }
        protected RootNode(String pRootPath)
            {
            this.Path = pRootPath;
            }
        #region Memberwise operations
        public override bool Equals(System.Object obj)
            {
            if (obj == null)
                {
                return false;
                }
            RootNode temp = obj as RootNode;
            if (temp == null)
                {
                return false;
                }
            return Equals(temp);
            }
        public Boolean Equals(IRootNode p)
            {

            // If parameter is null return false:
            if (p == null)
                {
                return false;
                }
            // String comparison here is ordinal and case-sensitive, so C:\Data and c:\data are
            // different roots.
            if (p.Path != this.Path)
                {
                return false;
                }
            return true;
            }
        /// <summary>
        /// Equal paths give equal hashes, matching Equals; a null path hashes to 0 under the
        /// default comparer, leaving just the constant.
        /// </summary>
        public override Int32 GetHashCode()
            {
            return (467214278 + EqualityComparer<String>.Default.GetHashCode(this.Path));
            }
        #endregion Memberwise operations
        }
    }
