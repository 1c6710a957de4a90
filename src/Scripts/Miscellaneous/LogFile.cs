/*
 * Keeps one static text log under Application.persistentDataPath. CreateFile starts a fresh file
 * and backs up any old one, while AppendFile adds to an existing file. Either one opens the single
 * shared writer, sets the initialized flag and writes a headline whose style follows
 * GameLog.GameLogType. WriteLine writes and flushes one line at a time, and CloseFile flushes,
 * closes and clears the flag so a later call can open a file again. While a file is open, further
 * open calls return true without touching any file, even for another name.
 */
using System;
using System.IO;
using tactical.gamelog;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace tactical.misc
{
    public class LogFile
    {
        private static bool initialized;
        private static StreamWriter streamWriter;

        static LogFile()
        {
            initialized = false;
            streamWriter = null;
        }

        public static bool CreateFile(string fileNameAndPath)
        {
            if (initialized)
                return true;

            fileNameAndPath = Application.persistentDataPath + "/" + fileNameAndPath;

            // If any previous log files exist,
            // back it up, just to play it safe.
            if (File.Exists(fileNameAndPath))
            {
                string backupFile = fileNameAndPath;
                // Puts the tag before the last four characters, so "log.csv" becomes "log
                // (Backup).csv"; names with a different extension length get the tag elsewhere.
                backupFile = backupFile.Insert(backupFile.Length - 4, " (Backup)"); // Insert as arg 4 in ".csv"

                if (File.Exists(backupFile))
                {
                    File.Delete(backupFile);
                }

                // The backup copy and delete run outside the try, so their exceptions reach the
                // caller.
                File.Copy(fileNameAndPath, backupFile);
            }

            // Create new log file
            try
            {
                streamWriter = File.CreateText(fileNameAndPath);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                return false;
            }

            // Remember that we're initialized for next time
            initialized = true;

            // Write headline for report
            string headline = string.Empty;

            if ( GameLog.GameLogType == GameLog.LogType.LOG_REPORT )
            {
                headline = "- Logfile created at: " + DateTime.Now + " -";
                // The dash rows match the headline's length so they frame it.
                streamWriter.WriteLine(new string( '-', headline.Length ));
                streamWriter.WriteLine( headline );
                streamWriter.WriteLine(new string( '-', headline.Length ));
            }
            else
            {
                headline = "Logfile created at " + DateTime.Now;
                streamWriter.WriteLine( headline );
            }

            return true;
        }

        public static bool AppendFile(string fileNameAndPath)
        {
            if (initialized)
                return true;

            fileNameAndPath = Application.persistentDataPath + "/" + fileNameAndPath;

            // Checked before AppendText, which creates a missing file, to choose between the
            // created and appended headlines.
            var createNew = !File.Exists(fileNameAndPath);

            // Open the stream and write to it.
            try
            {
                streamWriter = File.AppendText(fileNameAndPath);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                return false;
            }

            // Remember that we're initialized for next time
            initialized = true;

            // Write headline for report
            if (createNew)
            {
                if ( GameLog.GameLogType == GameLog.LogType.LOG_REPORT )
                {
                    string headline = "- Logfile created at: " + DateTime.Now + " -";
                    streamWriter.WriteLine(new string( '-', headline.Length));
                    streamWriter.WriteLine( headline );
                    streamWriter.WriteLine(new string( '-', headline.Length));
                }
                else
                {
                    string headline = "Logfile created at " + DateTime.Now;
                    streamWriter.WriteLine( headline );
                }
            }
            else
            {
                if ( GameLog.GameLogType == GameLog.LogType.LOG_REPORT )
                {
                    var headline = "- Logfile appended at: " + DateTime.Now + " -";
                    streamWriter.WriteLine(new string('-', headline.Length));
                    streamWriter.WriteLine(headline);
                    streamWriter.WriteLine(new string('-', headline.Length));
                }
                else
                {
                    string headline = "Logfile appended at " + DateTime.Now;
                    streamWriter.WriteLine( headline );
                }
            }

            return true;
        }

        public static void CloseFile()
        {
            if (!initialized)
                return;

            streamWriter.Flush();
            streamWriter.Close();
            // The writer stays assigned but closed, and the flag alone keeps WriteLine from using
            // it.
            initialized = false;
        }

        /// <summary>
        /// Does nothing while no file is open; flushing after each line keeps the file current.
        /// </summary>
        public static void WriteLine(string text)
        {
            if (initialized)
            {
                streamWriter.WriteLine(text);
                streamWriter.Flush();
            }
        }
    }
}
