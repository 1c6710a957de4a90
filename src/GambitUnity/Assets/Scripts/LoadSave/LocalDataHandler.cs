/*
 * Stores named values as a flat binary file of encrypted string pairs, and reads them back into a
 * static dictionary for typed lookup. Saving takes three calls in order. StartSaveData opens the
 * file and keeps one shared static BinaryWriter, SaveDataItem appends an encrypted name and then
 * an encrypted value for each field, and StopSaveData flushes and closes the writer. LoadData
 * reads pairs until the end of the stream, decrypts them and fills loadedData, which HasField and
 * GetFieldValue then query. Lists travel as colon-joined text, and each user's file in the
 * persistent data path is named by the local user's id, with default.dat copied to create it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace tactical.persistentstorage
{
	/**
	 *	Serialize and save data to disk or load data from disk directly on the device
	 */
	public class LocalDataHandler : MonoBehaviour
	{
		#region Static
		
		/// <summary>
		/// The key for every EncryptString and DecryptString call, so a file can only be read back
		/// with the same key that wrote it.
		/// </summary>
		private const string KEY_S = "<ENCRYPTION_KEY>";
		
		/// <summary>
		/// Shared by StartSaveData, SaveDataItem and StopSaveData. It is null until StartSaveData
		/// succeeds, so saving an item before that ends in the catch and returns false.
		/// </summary>
		private static BinaryWriter binaryWriter = null;
		/// <summary>
		/// Decrypted name/value text from the latest LoadData. It is cleared when each load starts,
		/// so a failed load leaves only the pairs read before the failure.
		/// </summary>
		private static Dictionary<string, string> loadedData = new Dictionary<string, string>();
		/// <summary>
		/// Only a fully successful LoadData sets this to true. A failed load does not reset it, but
		/// callers can clear it through the setter.
		/// </summary>
		private static bool hasLocalData = false;
		/// <summary>
		/// Reset at the start of each LoadData, and set when the file is empty or a decrypted key
		/// or value is null or empty.
		/// </summary>
		private static bool dataIsCorrupted = false;
		
		#endregion
		
		#region Properties
		
		public static DateTime TimeStamp { get; set; }
		
		public static bool HasLocalData {
			set { hasLocalData = value; }
			get { return hasLocalData; }
		}
		
		public static bool DataIsCorrupted { get { return dataIsCorrupted; } }
		
		#endregion
		
		#region helper methods
		
		/// <summary>
		/// Joins the elements with ':' using each element's string form. For example, [3, 7, 12]
		/// becomes "3:7:12", and an empty list becomes an empty string.
		/// </summary>
		private static string ConvertListToString<T>(List<T> list)
		{
			string listAsString = string.Empty;
			
			for(int i = 0; i < list.Count; ++i)
			{
				listAsString += list[i];
				if(i < list.Count-1)
					listAsString += ":";
			}
			
			return listAsString;
		}
		
		/// <summary>
		/// Inverse of ConvertListToString. It splits on ':' and parses each piece as the element
		/// type.
		/// </summary>
		private static List<T> ConvertStringToList<T>(string listAsString)
		{
			string[] values = listAsString.Split(':');
			
			if(typeof(T) == typeof(int))
			{
				List<int> list = new List<int>();
				
				// Splitting an empty string gives one empty element, so this check turns "" back
				// into an empty list instead of failing to parse it.
				if(values[0] != string.Empty)
				{
					for(int i = 0; i < values.Length; ++i)
					{   
						list.Add( int.Parse(values[i]));
					}
				}
				
				return (List<T>) Convert.ChangeType(list, typeof(List<T>));
			}
			else if(typeof(T) == typeof(float))
			{
				List<float> list = new List<float>();
				
				if(values[0] != string.Empty)
				{
					for(int i = 0; i < values.Length; ++i)
					{   
						list.Add( float.Parse(values[i]));
					}
				}
				
				return (List<T>) Convert.ChangeType(list, typeof(List<T>));
			}
			else
			{
				// Any T other than int or float is parsed as sbyte.
				List<sbyte> list = new List<sbyte>();
				
				if(values[0] != string.Empty)
				{
					for(int i = 0; i < values.Length; ++i)
					{   
						list.Add( sbyte.Parse(values[i]));
					}
				}
				
				return (List<T>) Convert.ChangeType(list, typeof(List<T>));
			}
		}
		
		#endregion
		
		#region save and load methods/procedures
		
		/*
		 *	Delete all saved data
		 */
		public static void ClearAllLocalData()
		{
			LocalDataHandler.DeleteData(Application.persistentDataPath + "/" + Social.localUser.id + ".dat");
			LocalDataHandler.DeleteData(Application.persistentDataPath + "/default.dat");
			
		}
		
		public static bool HasData(string fileNameAndPath)
		{
			if( File.Exists(fileNameAndPath ) )
			{
				return true;
			}
			
			return false;
		}
		
		/*
		 *	Delete existing saved data
		 */
		public static bool DeleteData(string fileNameAndPath)
		{
			Debug.Log("LoadSave: Deleting file " + fileNameAndPath);
			try {
				File.Delete(fileNameAndPath);
			} catch {
				Debug.Log("LoadSave: Delete file failed");
				return false;
			}
			Debug.Log("LoadSave: File deleted");
			return true;
		}
		
		
		
		/*
		 * 	Used when creating new save-files (write/load)
		 */
		public static bool CreateSaveFileForCurrentUser()
		{
			string defaultFilePath = Application.persistentDataPath + "/default.dat";
			string userFilePath = Application.persistentDataPath + "/" + Social.localUser.id + ".dat";
			
			try {
				// The copy does not overwrite, so this returns false if the user already has a
				// file or if default.dat is missing.
				File.Copy(defaultFilePath, userFilePath);
				Debug.Log("LoadSave: Created save-file for user " + Social.localUser.userName);
			} catch {
				Debug.Log("LoadSave: Failed creating save-file for user " + Social.localUser.userName);
				return false;
			}
			
			return true;
		}
		
		/*
		 *	Initialize local data write operation and open nessecary file 
		 */
		public static bool StartSaveData(string fileNameAndPath)
		{
			Debug.Log("LoadSave: Start saving local data to: " + fileNameAndPath);
        	try
            {
                // FileMode.Create truncates an existing file, so the old contents are lost as soon
                // as saving starts, even if later items fail.
                binaryWriter = new BinaryWriter( File.Open(fileNameAndPath, FileMode.Create) );
            }
            catch
            {
                return false;
            }
			
			return true;
		}
		
		/*
		 *	Save a single field/file
		 * 
		 *	Expects an object; use value.ToString()
		 */
		public static bool SaveDataItem(string name, object value)
		{
			try
			{
				// Each item is two length-prefixed strings, the name and then the value. LoadData
				// reads them back in that order.
				binaryWriter.Write(EncryptionHelpers.EncryptString(name, LocalDataHandler.KEY_S));
				
				Type type = value.GetType();
				
				if(type == typeof(List<int>))
				{
					binaryWriter.Write(EncryptionHelpers.EncryptString(LocalDataHandler.ConvertListToString((List<int>)value), LocalDataHandler.KEY_S));
				}
				else if(type == typeof(List<float>))
				{
					binaryWriter.Write(EncryptionHelpers.EncryptString(LocalDataHandler.ConvertListToString((List<float>)value), LocalDataHandler.KEY_S));
				}
				else if(type == typeof(List<sbyte>))
				{
					binaryWriter.Write(EncryptionHelpers.EncryptString(LocalDataHandler.ConvertListToString((List<sbyte>)value), LocalDataHandler.KEY_S));
				}
				else
				{
					// Other types are stored through ToString, and GetFieldValue parses them back.
					// For example, true is stored as "True", which bool.Parse accepts.
					binaryWriter.Write(EncryptionHelpers.EncryptString(value.ToString(), LocalDataHandler.KEY_S));
				}
			}
			catch
			{
				return false;
			}
			
			return true;
		}
		
		/*
		 *	Finish local data write operation and close related files 
		 */
		public static bool StopSaveData()
		{
			Debug.Log("LoadSave: Done saving local data");
			try
            {
                binaryWriter.Flush();
                // Closing the writer also closes its underlying FileStream.
                binaryWriter.Close();
            }
            catch
            {
                return false;
            }
			
			return true;
		}
		
		/*
		 *	Initialize local data load operation and opens nessecary file
		 */
		public static bool LoadData(string fileNameAndPath)
		{
			Debug.Log("LoadSave: Start loading local data from: " + fileNameAndPath);
			LocalDataHandler.loadedData.Clear();
			LocalDataHandler.dataIsCorrupted = false;
			
			BinaryReader reader = null;
			
			// A zero-length file is reported as corrupted rather than as having no data.
			if(new FileInfo(fileNameAndPath).Length == 0)
			{
				LocalDataHandler.dataIsCorrupted = true;
				return false;
			}
			try
            {
                reader = new BinaryReader( File.Open(fileNameAndPath, FileMode.Open) );
            }
            catch
			{
				return false;
			}
			// Reads one pair per pass. If a file ends partway through a pair, the read throws and
			// the method returns false without setting the corrupted flag.
			while(true)
			{
				string key = null;
				string val = null;
				
				try
				{
					key = null;
					val = null;
					
					if(reader.BaseStream.Position != reader.BaseStream.Length)
					{
						key = reader.ReadString();
						val = reader.ReadString();
					}
				}
				catch
				{
					reader.Close();
					return false;
				}
				
				// Both are null only when the position has reached the end of the stream, which
				// ends the loop normally.
				if(key == null || val == null)
				{
					break;
				}
				
				key = EncryptionHelpers.DecryptString(key, LocalDataHandler.KEY_S);
				val = EncryptionHelpers.DecryptString(val, LocalDataHandler.KEY_S);
				
				// Data is corrupted - prompt user!
				if(key == null || key.Length == 0 || val == null || val.Length == 0)
				{
					LocalDataHandler.dataIsCorrupted = true;
					reader.Close();
					return false;
				}
				
				LocalDataHandler.loadedData.Add(key, val);
			}
			
			try
			{
				reader.Close();
			}
			catch
			{
				return false;
			}
			
			Debug.Log("LoadSave: Done loading lodal data");
			
			// The only place that marks local data as present.
			LocalDataHandler.hasLocalData = true;
			
			return true;
		}
		
		public static bool HasField(string name)
		{
			return LocalDataHandler.loadedData.ContainsKey(name);
		}
		
		/// <summary>
		/// Parses the stored text into T. A type not listed below returns default(T), and a missing
		/// name throws KeyNotFoundException from the indexer, so callers can check HasField first.
		/// </summary>
		public static T GetFieldValue<T>(string name)
		{
			Type fieldType = typeof(T);
			
			string fieldValue = LocalDataHandler.loadedData[name];
			
			if(fieldType == typeof(bool))
			{
				return (T) Convert.ChangeType( bool.Parse( fieldValue ), fieldType );
			}
			else if(fieldType == typeof(int))
			{
				return (T) Convert.ChangeType( int.Parse( fieldValue ), fieldType );
			}
			else if(fieldType == typeof(long))
			{
				return (T) Convert.ChangeType( long.Parse( fieldValue ), fieldType );
			}
			else if(fieldType == typeof(float))
			{
				return (T) Convert.ChangeType( float.Parse( fieldValue ), fieldType );
			}
			else if(fieldType == typeof(double))
			{
				return (T) Convert.ChangeType( double.Parse( fieldValue ), fieldType );
			}
			else if(fieldType == typeof(string))
			{
				return (T) Convert.ChangeType( fieldValue, fieldType );
			}
			else if(fieldType == typeof(List<int>))
			{
				return (T) Convert.ChangeType( LocalDataHandler.ConvertStringToList<int>(fieldValue), fieldType );
			}
			else if(fieldType == typeof(List<float>))
			{
				return (T) Convert.ChangeType( LocalDataHandler.ConvertStringToList<float>(fieldValue), fieldType );
			}
			else if(fieldType == typeof(List<sbyte>))
			{
				return (T) Convert.ChangeType( LocalDataHandler.ConvertStringToList<sbyte>(fieldValue), fieldType );
			}
			
			return default(T);
		}
		
		#endregion
	}
}
