/*
 * Reads and writes rows of the UserSetting table through the connection and transaction given to
 * the constructor, and every command here runs on that transaction. CreateRecord finds or inserts
 * the row for a username and module and returns its id. UpdateRecord then stores the settings text
 * and format version on that id, and RetrieveUserUser reads the row back into a StandaloneUser.
 * RetrieveUserIds lists the ids for one module in ascending order. The read and update methods
 * reject ids below 1, while RetrieveId reports a missing row as 0.
 */
using System;
using System.Globalization;
using System.Data.Common;
using System.Collections.Generic;
// using Phoenix.SharedBinaries;
// using Phoenix.DataAccess;
// using Galmeria.Office.DataAccessSupport;
using Galmeria.Office.StandaloneDataAccessor;

namespace Galmeria.Office.Standalone
{
    class UserSettingsDAO : BaseDAO
    {
        /// <summary>
        /// The column list describes the table to the base class: an integer id, a Username text
        /// column built with 250, a Data text column, and integer columns for format version and
        /// module id.
        /// </summary>
        public UserSettingsDAO(DbConnection connection, DbTransaction transaction) : base(connection,transaction)
        {
            tableName = "UserSetting";
            columns.Add(new IntColumn("UserSettingId"));
            columns.Add(new TextColumn("Username", 250));
            columns.Add(new TextColumn("Data"));
            columns.Add(new IntColumn("DataFormatVersion"));
            columns.Add(new IntColumn("ModuleId"));
        }
        
        /// <summary>
        /// Returns an empty list, not null, when no row has this module id, and ORDER BY gives
        /// ascending ids.
        /// </summary>
        public IList<int> RetrieveUserIds(int moduleId)
        {
            IList<int> userIds;
            
            using (DbCommand command = this.connection.CreateCommand())
            {
                command.CommandText = "SELECT UserSettingId FROM UserSetting where ModuleId=@moduleId ORDER BY UserSettingId";
                command.AddParameter("@moduleId", moduleId);
                command.Transaction = this.transaction ;

                userIds = new List<int>();
                using (DbDataReader reader = command.ExecuteReader())
                { 
                    while (reader.Read())
                    {
                        userIds.Add(reader.GetInt32(0));    
                    }
                }
                return userIds;
            }
        }
        
        /// <summary>
        /// Builds a StandaloneUser from the one row with this id. Ids below 1 throw
        /// ArgumentException before any query runs, and a missing row throws
        /// InvalidOperationException.
        /// </summary>
        public IStandaloneUser RetrieveUserUser ( int userSettingsId )
        {
            if ( userSettingsId < 1 )
            {
                throw new ArgumentException ( 
                    string.Format ( 
                        CultureInfo.InvariantCulture, 
                        "Parameter userSettingsId has the illegal value of {0}",
                        userSettingsId));
            }

            StandaloneUser user;

            using (DbCommand command = this.connection.CreateCommand())
            {
                command.CommandText = "SELECT UserName, Data, DataFormatVersion, ModuleId " +
                "FROM UserSetting " +
                "WHERE UserSettingId=@UserSettingId";

            
                command.AddParameter("@UserSettingId", userSettingsId);
            
                // This command gets the transaction, like the other commands in this class.
                command.Transaction = this.transaction ;
                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new InvalidOperationException(
                            string.Format(                            
                                CultureInfo.InvariantCulture, 
                                "User setting table invalid"));
                    }

                    user = new StandaloneUser();
                    // Id comes from the argument because the query does not select UserSettingId.
                    user.Id = userSettingsId;
                    
                    int ordinal = reader.GetOrdinal("Username");
                    user.Name = reader.GetString(ordinal);

                    ordinal = reader.GetOrdinal("Data");
                    // A NULL Data value, as left by CreateRecord's insert, becomes a null
                    // Preference rather than an empty string.
                    user.Preference = reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);

                    ordinal = reader.GetOrdinal("ModuleId");
                    // A NULL ModuleId is mapped to 0 instead of failing in GetInt32.
                    user.FittingModuleId = reader.IsDBNull(ordinal) ? 0 : reader.GetInt32(ordinal);

                    user.DataFormatVersion = BaseDAO.GetNullableInt32Value(reader, "DataFormatVersion");
                }
            }
            
            return user;
        }
        
        /// <summary>
        /// Overwrites Data and DataFormatVersion on an existing row. Null data is stored as an
        /// empty string, and leaving out dataFormatVersion writes NULL to that column.
        /// </summary>
        public void UpdateRecord(int userSettingsId, string userSettingsData, int? dataFormatVersion = null)
        {
            if ( string.IsNullOrEmpty(userSettingsData) )
            {
                userSettingsData = string.Empty;
            }

            if (userSettingsId < 1)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Parameter userSettingsId has the illegal value of {0}",
                        userSettingsId));
            }

            using (DbCommand command = this.connection.CreateCommand())
            {
                command.CommandText = "UPDATE UserSetting SET Data = @Data, DataFormatVersion = @DataFormatVersion WHERE UserSettingId = @id";

                command.AddParameter("@id", userSettingsId);
                command.AddParameter("@Data", userSettingsData);
                // DBNull.Value is how ADO.NET represents a database NULL. The cast to object gives
                // both sides of ?? a common type.
                command.AddParameter("@DataFormatVersion", dataFormatVersion ?? (object)DBNull.Value);
                command.Transaction = this.transaction ;
            
                int count = command.ExecuteNonQuery();

                // Any affected count other than one, such as 0 for an unknown id, throws so the
                // caller learns the row was not changed.
                if (count != 1)
                {
                    throw new InvalidOperationException(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "User setting table record not updated."));
                }
            }
        }
        
        /// <summary>
        /// Returns the existing id when a row already matches both username and module. Otherwise
        /// it inserts a row holding only those two values and returns the new id. For example, two
        /// calls with the same name and module insert once and return the same id both times.
        /// </summary>
        public int CreateRecord ( string userName, int moduleId )
        {
            int userSettingId = RetrieveId(userName, moduleId);
            
            int retval;
            
            // RetrieveId returns 0 for no match, so any value below 1 leads to an insert.
            if (userSettingId < 1)
            {
                using (DbCommand command = this.connection.CreateCommand())
                {
                    command.CommandText = "INSERT INTO UserSetting (Username, ModuleId) VALUES (@username, @moduleId)";

                    command.AddParameter("@username", userName);
                    command.AddParameter("@moduleId", moduleId);
                    command.Transaction = this.transaction;
            
                    int count = command.ExecuteNonQuery();

                    if (count != 1)
                    {
                        throw new InvalidOperationException(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "No matching record found in table."));
                    }
                    // The new id is read through the base class after the insert, on this same
                    // connection.
                    retval = GetLastInsertedID();
                }
            }
            else
            {
                retval = userSettingId;
            }
            return retval;
        }
        
        /// <summary>
        /// Return the database id associated with the userName.
        /// If there is no matching record zero is returned.
        /// </summary>
        int RetrieveId( string userName , int moduleId)
        {
            // Only the first matching row's id is read. The query has no ORDER BY, so if several
            // rows share a name and module, which one comes first is not fixed.
            using (DbCommand command = this.connection.CreateCommand())
            {
                command.CommandText = 
                    "SELECT UserSettingId FROM UserSetting WHERE Username=@userName AND ModuleId=@moduleId";
            
                command.AddParameter("@userName", userName);
                command.AddParameter("@moduleId", moduleId);
                command.Transaction = this.transaction ;
            
                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return 0;
                    }
                
                    return reader.GetInt32(0);
                }
            }
        }
    }
    
    
}
