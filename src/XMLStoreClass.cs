/*
 * Saves and loads objects with XmlSerializer, as plain XML or as an encoded text form, under the
 * platform's persistent data folder, and deep-copies objects by serializing them to memory and
 * back. LoadAndSave chains the lookups: a saved file first, then a text asset under Resources/xml,
 * then the passed default. Save methods delete the file when given null, and load methods return
 * null when a file is missing or unreadable.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Superclass for all classes storing data in xml files
/// </summary>
public class XMLStoreClass
{
		public XMLStoreClass ()
		{
		}

		/// <summary>
		/// Gets the clone.
		/// </summary>
		/// <returns>The clone.</returns>
		public XMLStoreClass getClone ()
		{
				// T is XMLStoreClass here, but Clone builds its serializer from the runtime type,
				// so a subclass instance comes back as that subclass.
				return Clone (this);
		}

		/// <summary>
		/// Clone the specified source.
		/// </summary>
		/// <param name="source">Source.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static T Clone<T> (T source)
		{
				object res = null;
				
				// Only logged; the copy still proceeds, since XmlSerializer does not depend on
				// this attribute.
				if (!typeof(T).IsSerializable) {
						Debug.LogError ("Clone error: " + source);
				}
		
				// A null source throws here, because GetType is called on it.
				XmlSerializer xs = new XmlSerializer (source.GetType ());
				Stream memoryStream = new MemoryStream ();
				TextWriter textWriter = new StreamWriter (memoryStream, Encoding.UTF8);
				xs.Serialize (textWriter, source);
				memoryStream.Seek (0, SeekOrigin.Begin);
				res = xs.Deserialize (memoryStream);	
				textWriter.Close ();
				memoryStream.Close ();
				return (T)res;
		}

		/// <summary>
		/// Gets the base64.
		/// </summary>
		/// <returns>The base64.</returns>
		/// <param name="toEncode">To encode.</param>
		public static string GetBase64 (string toEncode)
		{
				// ASCII encoding turns each non-ASCII character into '?', so such text does not
				// survive a round trip through these helpers or the encoded file format.
				byte[] toEncodeAsBytes = System.Text.ASCIIEncoding.ASCII.GetBytes (toEncode);
				string returnValue = System.Convert.ToBase64String (toEncodeAsBytes);
				return returnValue;
		}

		/// <summary>
		/// Base64s to string.
		/// </summary>
		/// <returns>The to string.</returns>
		/// <param name="toDecode">To decode.</param>
		public static string Base64ToString (string toDecode)
		{
				byte[] bytes = System.Convert.FromBase64String (toDecode);
				return System.Text.ASCIIEncoding.ASCII.GetString (bytes);
		}

		/// <summary>
		/// Codes the string.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="str">String.</param>
		private static string CodeString (string str)
		{
				// The Base64 round trip yields the ASCII bytes of str; each byte is then followed
				// by a random filler byte from 0 to 127, e.g. bytes 65,66 become 65,r,66,r',
				// doubling the size, so saving the same object twice gives different file
				// contents.
				string str64 = GetBase64 (str);
		
				byte[] arr = System.Convert.FromBase64String (str64);
				byte[] res = new byte[arr.Length * 2];

				for (int i = 0; i < arr.Length; i++) {
						res [i * 2] = arr [i];
						res [i * 2 + 1] = (byte)UnityEngine.Random.Range (0, 128);
				}
		
				return System.Convert.ToBase64String (res);
		}
	
		/// <summary>
		/// Decodes the string.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="str">String.</param>
		public static string DecodeString (string str)
		{
				byte[] arr = System.Convert.FromBase64String (str);
				// Keeps only even-index bytes, undoing CodeString; an odd trailing byte is dropped
				// by the integer halving.
				byte[] res = new byte[arr.Length / 2];
		
				for (int i = 0; i < res.Length; i++) {
						res [i] = arr [i * 2];
				}

				string resStr = System.Convert.ToBase64String (res);
		
				return Base64ToString (resStr);	
		}

		/// <summary>
		/// Gets the path.
		/// </summary>
		/// <returns>The path.</returns>
		public static string getPath(){
			// On iOS and Android files go under persistentDataPath; elsewhere names are used as
			// given, so they resolve against the process's working directory.
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				return Application.persistentDataPath + "/";
			}		
			if (Application.platform == RuntimePlatform.Android) {
				return Application.persistentDataPath + "/";
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Saves to encrypted.
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="fileName">File name.</param>
		public static void SaveToEncrypted (object obj, string fileName)
		{
				fileName = getPath()+fileName;
				
				if (obj != null) {
						OutDebug ("+++ saving: " + fileName + " " + obj.GetType ());
						try {
								// Serializing into a string first means a serializer failure is
								// thrown before the target file is opened and truncated.
								XmlSerializer xs = new XmlSerializer (obj.GetType ());
								StringBuilder sb = new StringBuilder ();
								StringWriter sww = new StringWriter (sb);
								xs.Serialize (sww, obj);
								sww.Close ();
			
								FileStream file = File.Open (fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
								StreamWriter writer = new StreamWriter (file, Encoding.UTF8);
								string str = CodeString (sb.ToString ());
								writer.Write (str);
								writer.Close ();
						} catch (Exception e) {
								throw new Exception ("Could Not Serialize object to " + fileName, e);
						}
				} else {
						// Passing null removes the saved file instead of writing one; SaveToXml
						// follows the same rule.
						File.Delete (fileName);
				}
		}

		/// <summary>
		/// Saves to xml.
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="fileName">File name.</param>
		public static void SaveToXml (object obj, string fileName)
		{
				fileName = getPath()+fileName;
				if (obj != null) {
						OutDebug ("+++ saving: " + fileName + " " + obj.GetType ());
						try {
								XmlSerializer xs = new XmlSerializer (obj.GetType ());
		
								FileStream file = File.Open (fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
								StreamWriter writer = new StreamWriter (file, Encoding.UTF8);
								xs.Serialize (writer, obj);
								writer.Close ();
						} catch (Exception e) {
								throw new Exception ("Could Not Serialize object to " + fileName, e);
						}
				} else {
						File.Delete (fileName);
				}
		}

		public static object LoadFromEncrypted (Type type, string fileName)
		{
			object res = null;

			fileName = getPath()+fileName;
			
			OutDebug ("+++++++ start loading encrypted: " + fileName);
			// Any failure, including a missing file or text not in CodeString's format, is only
			// logged, and the method returns null.
			try {
				XmlSerializer xs = new XmlSerializer (type);
		
				string encrypted = null;
				FileStream file = File.Open (fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				StreamReader reader = new StreamReader (file, Encoding.UTF8);
				encrypted = (string)reader.ReadToEnd();
				reader.Close ();
	
				TextReader stringReader = new StringReader (DecodeString(encrypted));
				res = xs.Deserialize (stringReader);
			} catch (Exception e) {
				OutDebug("!!!! Could Not Serialize object from "+fileName+", exception: "+e);
			}
		
			OutDebug("+++++++ finish loading: "+fileName);
			return res;	
		}

/// <summary>
/// Loads from xml.
/// </summary>
/// <returns>The from xml.</returns>
/// <param name="type">Type.</param>
/// <param name="fileName">File name.</param>
public static object LoadFromXml (Type type, string fileName)
		{
				object res = null;
				
				fileName = getPath()+fileName;

				OutDebug ("+++++++ start loading: " + fileName);
				try {
						XmlSerializer xs = new XmlSerializer (type);
						using (FileStream file = File.Open (fileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
								res = xs.Deserialize (file);
						}
				} catch (Exception e) {
						OutDebug ("!!!! Could Not Serialize object from " + fileName + ", exception: " + e);
				}
		
				OutDebug ("+++++++ finish loading: " + fileName);
				return res;
		}
	
		/// <summary>
		/// Loads from resources.
		/// </summary>
		/// <returns>The from resources.</returns>
		/// <param name="type">Type.</param>
		/// <param name="fileName">File name.</param>
		protected static object LoadFromResources (Type type, string fileName)
		{
				object res = null;
				
				// Only the part before the first dot is kept, since Resources.Load takes names
				// without an extension; e.g. "levels.xml" becomes "levels" and "a.b.xml" becomes
				// "a".
				string[] arr = fileName.Split (new char[]{'.'});
				if (arr != null && arr.Length > 1) {
						fileName = arr [0]; 
				}
				OutDebug ("+-+-+-+-+-+-+ start loading from resources: " + fileName);
				TextAsset textAsset = Resources.Load ("xml/" + fileName) as TextAsset;
				if (textAsset != null) {
						// Parsing into an XmlDocument first makes malformed text throw here,
						// before deserialization; with XmlResolver null no external resources are
						// fetched.
						XmlDocument xmld = new XmlDocument ();
						xmld.XmlResolver = null;
						xmld.LoadXml (textAsset.text);
			
						XmlSerializer xs = new XmlSerializer (type);
						byte[] byteArray = Encoding.UTF8.GetBytes(textAsset.text);
						Stream stream = new MemoryStream(byteArray);
                    	res = xs.Deserialize(stream);
						stream.Close();
				}
				OutDebug ("+-+-+-+-+-+-+ loading complete: " + fileName);
				return res;
		}

	/// <summary>
	/// Only reads: returns the saved file, else the resource, else data itself, which must not be
	/// null because its type drives both lookups.
	/// </summary>
	protected static object LoadAndSave(object data, string fileName){
		Type type = data.GetType(); 		
		object res = LoadFromXml (type, fileName);
		if (res == null) {
			res = LoadFromResources (type, fileName);
			if (res == null) {
				res = data;
			}
		}
		return res;
	}

	protected string getSuffix(){
		return ".xml";
	}

	/// <summary>
	/// The body is empty, so every OutDebug call in this class produces no output.
	/// </summary>
	private static void OutDebug(object obj){
	}
}
