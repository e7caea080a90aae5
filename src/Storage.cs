/*
 * Reads and writes the add-in's XML files in the user's application data folder: function modules,
 * command modules, the encrypted registration and the trial record. It also round-trips Modules to
 * and from a string under a caller-chosen XML namespace. Each Load method returns null when its
 * file is absent, and each file save creates the directory first. Errors inside the four Xml
 * helpers are rethrown as ApplicationException carrying only the original message, which is the
 * type LicenseManager catches when saving a registration.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ESharper
{
    class Storage
    {
        /// Saves save to special file.
        public static void Save(Modules modules)
        {
            SaveToFile(modules, GetStorageFile());
        }

        public static void SaveCommands(Modules modules)
        {
            SaveToFile(modules, GetCommandsStorageFile());
        }

        /// Loads data from special file if it exists, otherwise null.
        public static Modules Load()
        {
            string file = GetStorageFile();
            // Checking for the file first means a first run yields null instead of an exception; a
            // file that exists but cannot be parsed still throws ApplicationException.
            if (!File.Exists(file))
            {
                return null;
            }
            return LoadFromFile(file);
        }

        public static Modules LoadCommands()
        {
            string file = GetCommandsStorageFile();
            if (!File.Exists(file))
            {
                return null;
            }
            return LoadFromFile(file);
        }

        public static string SerializeToString(Modules modules, string xmlns)
        {
            return XmlSerializeToString(modules, xmlns);
        }

        /// <summary>
        /// The xmlns passed here must be the one used by SerializeToString, because XmlSerializer
        /// uses it as the default namespace of the root element.
        /// </summary>
        public static Modules LoadFromString(string s, string xmlns)
        {
            return XmlDeserializeFromString<Modules>(s, xmlns);
        }

        public static void SaveToFile(Modules modules, string file)
        {
            // The directory is created first because XmlWriter.Create fails when the target folder
            // does not exist.
            CreateDirectoryForFile(file);
            XmlSerialize(file, modules);
        }

        public static Modules LoadFromFile(string file)
        {
            return XmlDeserialize<Modules>(file);
        }

        public static void SaveRegistration(ProtectedRegistrationInformation info)
        {
            string file = GetRegistrationStorageFile();
            CreateDirectoryForFile(file);
            XmlSerialize(file, info);
        }

        public static ProtectedRegistrationInformation LoadRegistration()
        {
            string file = GetRegistrationStorageFile();
            if (!File.Exists(file))
            {
                return null;
            }
            return XmlDeserialize<ProtectedRegistrationInformation>(file);
        }

        public static void SaveTrial(TrialInfoSerializable info)
        {
            string file = GetTrialStorageFile();
            CreateDirectoryForFile(file);
            XmlSerialize(file, info);
        }

        public static TrialInfoSerializable LoadTrial()
        {
            string file = GetTrialStorageFile();
            if (!File.Exists(file))
            {
                return null;
            }
            return XmlDeserialize<TrialInfoSerializable>(file);
        }

        /// <summary>
        /// XmlWriter.Create with a path overwrites any existing file; disposing the writer at the
        /// end of the using block flushes and closes it before returning.
        /// </summary>
        private static void XmlSerialize<T>(string file, T o)
        {
            try
            {
                XmlWriterSettings xmlSettings = new XmlWriterSettings();
                xmlSettings.Indent = true;  // change to false if writing to binary file.

                using (XmlWriter writer = XmlWriter.Create(file, xmlSettings))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(writer, o);
                }
            }
            catch (Exception e)
            {
                // Only the message is kept; the original exception type and stack trace are lost.
                throw new ApplicationException(e.Message);
            }
        }

        private static T XmlDeserialize<T>(string file)
        {
            try
            {
                using (XmlReader reader = XmlReader.Create(file))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    return (T)serializer.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// The inner using disposes the XmlWriter before stream.ToString() is read, so all buffered
        /// output is in the returned string.
        /// </summary>
        private static string XmlSerializeToString<T>(T o, string xmlns)
        {
            try
            {
                XmlWriterSettings xmlSettings = new XmlWriterSettings();
                xmlSettings.Indent = true;  // change to false if writing to binary file.

                using (StringWriter stream = new Utf8StringWriter())
                {
                    using (XmlWriter writer = XmlWriter.Create(stream, xmlSettings))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(T), xmlns);
                        serializer.Serialize(writer, o);
                    }
                    return stream.ToString();
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// Reads from a StringReader, so the input is parsed directly from the .NET string without
        /// going through a file or byte stream.
        /// </summary>
        private static T XmlDeserializeFromString<T>(string s, string xmlns)
        {
            try
            {
                using (TextReader textReader = new StringReader(s))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T), xmlns);
                    return (T)serializer.Deserialize(textReader);
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }
        }

        public static void CreateDirectoryForFile(string file)
        {
            CreateDirectory(Path.GetDirectoryName(file));
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders, so the whole nested
        /// path is built on the first save.
        /// </summary>
        public static void CreateDirectory(string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// Returns path of special file for chosen features
        private static string GetStorageFile()
        {
            // All four files share one per-user folder under
            // Environment.SpecialFolder.ApplicationData; only the file name differs.
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"Taldabex Studio\ESharper\1.0\modules.esharper");
        }
        private static string GetCommandsStorageFile()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"Taldabex Studio\ESharper\1.0\commands.esharper");
        }
        private static string GetRegistrationStorageFile()
        {
            // This file is not really supposed to be edited, so VS Xml Editor lock-down is not used (XML files).
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"Taldabex Studio\ESharper\1.0\registration.xml");
        }

        private static string GetTrialStorageFile()
        {
            // This file is not really supposed to be edited, so VS Xml Editor lock-down is not used (XML files).
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"Taldabex Studio\ESharper\1.0\layout.ESharperLD");
        }
    }
}
