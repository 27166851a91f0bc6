/*
 * Renumbers emulator records in the DATA table of an SQLite database. ReplaceEmulator opens the
 * connection and runs two passes of UPDATE statements built by DB_UpdateOLEDBRecord inside one
 * transaction. It commits or rolls back on the combined result, then closes the connection again.
 * The constructor creates the connection and the adapter from the same connection string.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.OleDb;

namespace SetupWizard
{
    class Database
    {
        private SQLiteConnection m_connection;
        private SQLiteDataAdapter m_adapter;

        public Database(string connString, string tableName)
        {
            string strSQL = "SELECT * FROM " + tableName;

            // Create a Connection object.
            m_connection = new SQLiteConnection(connString);

            m_adapter = new SQLiteDataAdapter(strSQL, connString);
        }

        /// <summary>
        /// srcArray[i] becomes destArray[i], so destArray must be at least as long as srcArray.
        /// Going through 10000 above the target lets numbers swap: with src {3,5} and dest {5,3},
        /// the first pass gives 3→10005 and 5→10003, and the second gives 10005→5 and 10003→3.
        /// Renaming 3→5 directly would let the later 5→3 update catch both rows.
        /// </summary>
        public void ReplaceEmulator(int[] srcArray, int[] destArray)
        {
            m_connection.Open();

            // Both passes are kept only when every update succeeds, so no record is left at its
            // temporary number (10000 added).
            SQLiteTransaction transaction = m_connection.BeginTransaction();
            bool success = true;

            List<string> fieldArray = new List<string>();
            List<string> valueArray = new List<string>();

            fieldArray.Add("EmuNumber");

            // Change the src to 1000x first
            for (int i = 0; i < srcArray.Length; i++)
            {
                valueArray.Clear();

                valueArray.Add((destArray[i] + 10000).ToString());

                // &= keeps trying every update after a failure, but a single false result is
                // enough to roll back.
                success &= DB_UpdateOLEDBRecord(m_connection, "DATA", fieldArray, valueArray, "EmuNumber=" + srcArray[i]);
            }

            // and change the dest emunumber from 1000x to x
            for (int i = 0; i < srcArray.Length; i++)
            {
                valueArray.Clear();

                valueArray.Add(destArray[i].ToString());

                success &= DB_UpdateOLEDBRecord(m_connection, "DATA", fieldArray, valueArray, "EmuNumber=" + (destArray[i] + 10000));
            }

            if (success)
                transaction.Commit();
            else
                transaction.Rollback();

            m_connection.Close();
        }

        /// <summary>
        /// Update information in an open connection
        /// </summary>
        public bool DB_UpdateOLEDBRecord(SQLiteConnection myconnection, string table, List<string> fieldArray, List<string> valueArray, string where)
        {
            string SQLTxt;

            // Both lists are trimmed in place, so the caller's lists change too. valueArray needs
            // at least as many entries as fieldArray.
            for (int i = 0; i < fieldArray.Count; i++)
            {
                fieldArray[i] = fieldArray[i].Trim();

                valueArray[i] = valueArray[i].Trim();
            }

            // Concatenating the command text
            SQLTxt = "UPDATE " + table + " SET ";

            for (int i = 0; i < fieldArray.Count; i++)
            {
                // NULL in any letter case becomes the SQL NULL literal, not text. For example,
                // fields [EmuNumber], values [10005] and where EmuNumber=3 give UPDATE DATA SET
                // EmuNumber = @value0 WHERE EmuNumber=3.
                if (valueArray[i].ToUpper() == "NULL")
                {
                    SQLTxt = SQLTxt + fieldArray[i] + " = NULL";
                }
                else
                {
                    // Values are passed as parameters
                    SQLTxt = SQLTxt + fieldArray[i] + " = @value" + i;
                }

                if (i < fieldArray.Count - 1)
                {
                    SQLTxt = SQLTxt + ", ";
                }
            }

            SQLTxt = SQLTxt + " WHERE " + where;

            SQLiteCommand myCommand = new SQLiteCommand(SQLTxt, myconnection);

            for (int i = 0; i < fieldArray.Count; i++)
            {
                if (valueArray[i].ToUpper() != "NULL")
                {
                    myCommand.Parameters.AddWithValue("@value" + i, valueArray[i]);
                }
            }

            // An exception from the statement is reported as false. The command is disposed on
            // both paths.
            try
            {
                myCommand.ExecuteNonQuery();

                myCommand.Dispose();

                return true;
            }
            catch
            {
                myCommand.Dispose();
            }

            return false;
        }
    }
}
