/*
 * Static helpers that write to five named log4net loggers, whose setup the assembly-level
 * XmlConfigurator attribute loads from the application config and reloads when that file changes.
 * Each write runs inside an NDC.Push scope, so the context label is attached to that one entry
 * only and is removed when the using block disposes it. The DataTable and three-argument string
 * Debug overloads use a flag: "debug" sends lines to System.Diagnostics.Debug, "log" sends them to
 * the debug logger, and any other value writes nothing.
 */
using System;
using System.Diagnostics;
using log4net;
using log4net.Config;
using System.Data;

[assembly: XmlConfigurator(Watch = true)]

namespace GARVEDOR.Frame
{
    public class Logger
    {
        private static readonly ILog debugLog = LogManager.GetLogger("Debug");
        private static readonly ILog errorLog = LogManager.GetLogger("Error");
        private static readonly ILog tryErrorLog = LogManager.GetLogger("TryError");
        private static readonly ILog queryLog = LogManager.GetLogger("Query");
        private static readonly ILog warnLog = LogManager.GetLogger("Warn");

        /// <summary>
        /// For columns A and B and a row with values 1 and x, this writes "COLUMN { A, B }" and
        /// then "ROW[0] { 1, x }". A null dt throws before anything is written.
        /// </summary>
        public static void Debug(DataTable dt, string flag)
        {
            string title = "데이타 테이블 디버깅";
            int rowCnt = 0;
            string colStr = "";

            rowCnt = dt.Rows.Count;
            foreach (DataColumn dc in dt.Columns)
            {
               colStr += dc.ColumnName + ", ";   
            }
            // Removes the last ", ". With no columns the string stays empty and the header becomes
            // "COLUMN {  }".
            if (colStr.Length > 0) colStr = colStr.Substring(0, colStr.Length - 2);
            colStr = "COLUMN { " + colStr + " }";

            if (flag == "debug")
            {
                System.Diagnostics.Debug.WriteLine("");
                System.Diagnostics.Debug.WriteLine(title);
                System.Diagnostics.Debug.WriteLine("");
                System.Diagnostics.Debug.WriteLine("ROW COUNT : " + rowCnt);
                System.Diagnostics.Debug.WriteLine(colStr);
            }
            else if(flag == "log")
            {
                // With "log", each line is a separate entry made through Debug(string), and each
                // entry has its own "Debug" context.
                Debug("");
                Debug(title);
                Debug("");
                Debug("ROW COUNT : " + rowCnt);
                Debug(colStr);
            }

            // The rows are walked for every flag value, but only "debug" and "log" produce output.
            int ii = 0;
            foreach (DataRow dr in dt.Rows)
            {
                string rowStr = "";
                for (int i = 0; i < dr.ItemArray.Length; i++)
                {
                    // A database null is stored as DBNull in ItemArray, and its ToString gives an
                    // empty string, so that value is written as nothing between the commas.
                    rowStr += dr.ItemArray[i].ToString() + ", ";
                }
                if (rowStr.Length > 0) rowStr = rowStr.Substring(0, rowStr.Length - 2);
                rowStr = "ROW["+ii+"] { " + rowStr + " }";

                if (flag == "debug")
                {
                    System.Diagnostics.Debug.WriteLine(rowStr);
                }
                else if (flag == "log")
                {
                    Debug(rowStr);
                }
                ii++;
            }

        }

        

        public static void Warn(string msg)
        {
            using(NDC.Push("Warning"))
            {
                warnLog.Warn(msg);
            }
        }

        public static void Warn(object msg)
        {
            using (NDC.Push("Warning"))
            {
                // A null msg throws NullReferenceException here, and the same holds for every
                // overload that takes an object.
                warnLog.Warn(msg.ToString());
            }
        }

        public static void Error(Object msg, Exception e)
        {
            using (NDC.Push("Error"))
            {
                errorLog.Error(msg.ToString(), e);
            }
        }

        /// <summary>
        /// Uses the separate "TryError" logger rather than the shared error logger.
        /// </summary>
        public static void TryError(Object msg, Exception e)
        {
            using (NDC.Push("TryError"))
            {
                tryErrorLog.Error(msg.ToString(), e);
            }
        }


        /// <summary>
        /// ErrorPay and ErrorControll write to the same "Error" logger as Error and differ only in
        /// their NDC label.
        /// </summary>
        public static void ErrorPay(Object msg, Exception e)
        {
            using (NDC.Push("ErrorPay"))
            {
                errorLog.Error(msg.ToString(), e);
            }
        }

        public static void ErrorControll(Object msg, Exception e)
        {
            using (NDC.Push("ErrorControll"))
            {
                errorLog.Error(msg.ToString(), e);
            }
        }


        public static void Error(string msg)
        {
            using (NDC.Push("Error"))
            {
                errorLog.Error(msg);
            }
        }

        public static void Query(string str, string flag)
        {
            // Pushes an empty context label.
            Query("", str, flag);
        }

        /// <summary>
        /// The flag is ignored, so key is used only as the NDC label and str is always logged at
        /// Info level.
        /// </summary>
        public static void Query(string key, string str, string flag)
        {
            using (NDC.Push(key))
            {
                queryLog.Info(str);
            }
        }

        public static void Query(Object msg)
        {
            using (NDC.Push("Executed Qeury"))
            {
                queryLog.Info(msg.ToString());
            }
        }

        public static void Query(string msg)
        {
            using (NDC.Push("Executed Qeury"))
            {
                queryLog.Info(msg);
            }
        }

        /// <summary>
        /// With "debug" the key is not written. With "log" the key, title and str become three
        /// separate debug entries.
        /// </summary>
        public static void Debug(string key, string str, string flag)
        {
            string title = "String 디버깅";
            

            if (flag == "debug")
            {
                System.Diagnostics.Debug.WriteLine("");
                System.Diagnostics.Debug.WriteLine(title);
                System.Diagnostics.Debug.WriteLine(str);
            }
            else if (flag == "log")
            {
                Debug(key);
                Debug(title);
                Debug(str);
            }
        }
        /// <summary>
        /// The key and the message are written as two separate debug entries that share one "Debug"
        /// context.
        /// </summary>
        public static void Debug(string key, Object msg)
        {
            using (NDC.Push("Debug"))
            {
                debugLog.Debug(key);
                debugLog.Debug(msg.ToString());
            }
        }
        public static void Debug(string key, string msg)
        {
            using (NDC.Push("Debug"))
            {
                debugLog.Debug(key);
                debugLog.Debug(msg);
            }
        }
        public static void Debug(string msg)
        {
            using (NDC.Push("Debug"))
            {
                debugLog.Debug(msg);
            }
        }
    }

}
