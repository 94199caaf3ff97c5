/*
 * Reads and deletes user rows by workspace through Table's search and delete, passing the
 * workspace Guid as its string form for the WorkspaceID column. One instance is created on the
 * first getInstance call and reused after that.
 */
using System;

using System.Collections.Generic;




using Utilities;



namespace BelnoZo.Data

{
    public class UserTable : Table

    {

        private static UserTable _table;

        public static UserTable getInstance()

        {

            if (_table == null)

                _table = new UserTable();

            return _table;

        }



        public List<Dictionary<string, string>> getByWorkspaceID(Guid ID)

        {

            string sWhere = "WorkspaceID=@0";

            return search(sWhere, ID.ToString());

        }



        public List<Dictionary<string, string>> getByStatusAndWorkspaceID(string sStatus, Guid ID)

        {

            // Status is compared with = rather than LIKE, so no wildcards apply.
            string sWhere = "WorkspaceID=@0 AND Status=@1";

            return search(sWhere, ID.ToString(), sStatus);

        }



        public void deleteByWorkspaceID(Guid ID)

        {

            string sWhere = "WorkspaceID=@0";

            delete(sWhere, ID.ToString());

        }

    }

}
