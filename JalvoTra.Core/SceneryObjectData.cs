/*
 * Singleton that maps scenery names to lists of object positions, marked for data-contract
 * serialization. Instance creates the object lazily, using double-checked locking over a volatile
 * field. SetInstance replaces the instance outright. ToXnaXml writes the current object as
 * indented UTF-8 XNA intermediate XML and returns it as a string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using VallaTo.Common;

namespace JalvoTra.Core
{
    [DataContract]
    public sealed class SceneryObjectData
    {
        private static object syncRoot = new Object();
        private static volatile SceneryObjectData instance;
        public static SceneryObjectData Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new SceneryObjectData();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Keyed by the base scenery name without any Night suffix, as MenuScene.LoadContent looks
        /// it up.
        /// </summary>
        [DataMember] public Dictionary<string, List<ObjectPositions>> LevelBGObjectPositions;
        
        private void SetupInitialGameData()
        {
            LevelBGObjectPositions = new Dictionary<string, List<ObjectPositions>>();
        }

        public SceneryObjectData()
        {

        }

        /// <summary>
        /// Sets the instance of XMLData to the instance passed in. Note: Use with caution, as this will set up the data as the given object.
        /// </summary>
        /// <param name="newInstance">The new instance.</param>
        public static void SetInstance(SceneryObjectData newInstance)
        {
            instance = newInstance;
        }

        public string ToXnaXml()
        {
            MemoryStream stream = new MemoryStream();
            XmlTextWriter xml = new XmlTextWriter(stream, Encoding.UTF8);
            xml.Formatting = Formatting.Indented;

            IntermediateSerializer.Serialize<SceneryObjectData>(xml, this, "simple");
            xml.Flush();
            // The writer leaves the stream at its end. Without rewinding, ReadToEnd would return
            // nothing.
            stream.Seek(0, SeekOrigin.Begin);

            TextReader txtReader = new StreamReader(stream);
            return txtReader.ReadToEnd();
        }
    }
}
