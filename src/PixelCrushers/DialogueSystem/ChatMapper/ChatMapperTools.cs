using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace PixelCrushers.DialogueSystem.ChatMapper {
	/// <summary>
	/// Tools to save and load a ChatMapperProject XML file. Also provides helper functions.
	/// </summary>
	public static class ChatMapperTools {
		
		/// <summary>
		/// Loads a ChatMapper XML file from a TextAsset.
		/// </summary>
		/// <param name="xmlFile">XML file to load.</param>
		public static ChatMapperProject Load(TextAsset xmlFile)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(ChatMapperProject));
			StringReader reader = new StringReader(xmlFile.text);
			return serializer.Deserialize(XmlReader.Create(reader, CreateReaderSettings())) as ChatMapperProject;
		}
		
		/// <summary>
		/// Loads a ChatMapper XML file.
		/// </summary>
		/// <param name="filename">Filename.</param>
		public static ChatMapperProject Load(string filename)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(ChatMapperProject));
			// The using block closes the file once deserialization finishes.
			using (StreamReader reader = new StreamReader(filename))
			{
				return serializer.Deserialize(XmlReader.Create(reader, CreateReaderSettings())) as ChatMapperProject;
			}
		}
		
		/// <summary>
		/// Saves a ChatMapper XML file.
		/// </summary>
		/// <param name="project">Project.</param>
		/// <param name="filename">Filename.</param>
		public static void Save(ChatMapperProject chatMapperProject, string filename)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(ChatMapperProject));
			// This overwrites any existing file (append is false) and writes UTF-16.
			StreamWriter writer = new StreamWriter(filename, false, Encoding.Unicode);
			serializer.Serialize(writer, chatMapperProject);
			writer.Close();
		}

		/// <summary>
		/// A null resolver stops the reader from fetching external resources the XML refers to,
		/// such as a DTD.
		/// </summary>
		private static XmlReaderSettings CreateReaderSettings()
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.XmlResolver = null;
			return settings;
		}
		
	}
	
}
