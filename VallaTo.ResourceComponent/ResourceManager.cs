/*
 * Keeps one named group of resources (textures, particles, audio and models) in a
 * ResourceCollection and moves it to and from a per-group file under a shared content root. A
 * loading constructor derives the filename "Res_<group>.dat" and reads it through LoadResources,
 * using the path from GetFullPath. For that reason the static ContentRootFolder must name an
 * existing directory before any loading constructor or save runs. Callers add, remove, rename and
 * look up entries by ID in the collection's dictionaries. SaveResources writes the collection with
 * DataContractSerializer and also writes an XML listing beside it, and Rename and DeepCopy both
 * save at once under the new name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;
using VallaTo.Common;
using System.Xml;

namespace VallaTo.ResourceComponent
{
    public class ResourceManager
    {
        /// <summary>
        /// Static, so one value is shared by every instance; GetFullPath throws when it is null,
        /// empty or not an existing directory.
        /// </summary>
        public static string ContentRootFolder;
        string mGroupName;
        /// <summary>
        /// With loadResources false this stays null until Rename sets it, so in that case
        /// SaveResources depends on Rename having run first.
        /// </summary>
        string mFilename;
        ResourceCollection mResources;

        public ResourceManager(string groupName)
            : this(groupName, true)
        {
        }

        /// <summary>
        /// Passing false gives an empty collection without touching the disk and without setting a
        /// filename.
        /// </summary>
        public ResourceManager(string groupName, bool loadResources)
        {
            mGroupName = groupName;
            if (loadResources)
            {
                // For the group "Menu" the file is "Res_Menu.dat".
                mFilename = "Res_" + mGroupName + ".dat";
                string filename = GetFullPath();
                LoadResources(filename);
            }
            else
            {
                mResources = new ResourceCollection();
            }
        }

        public string GroupName
        {
            get { return mGroupName; }
        }

        public string Filename
        {
            get { return mFilename; }
        }

        public ResourceCollection Resources
        {
            get { return mResources; }
            set { mResources = value; }
        }

        public Dictionary<string, TextureResource> TextureResources
        {
            get { return mResources.TextureResources; }
            set { mResources.TextureResources = value; }
        }

        public Dictionary<string, ParticleResource> ParticleResources
        {
            get { return mResources.ParticleResources; }
        }

        public Dictionary<string, AudioResource> AudioResources
        {
            get { return mResources.AudioResources; }
            set { mResources.AudioResources = value; }
        }

        public Dictionary<string, ModelResource> ModelResources
        {
            get { return mResources.ModelResources; }
            set { mResources.ModelResources = value; }
        }

        /// <summary>
        /// Ensures the "ResourceMetaData" subfolder exists so that the first save on a fresh
        /// content root can create its file. With root "C:\Content" and group "Menu" the result is
        /// "C:\Content\ResourceMetaData\Res_Menu.dat".
        /// </summary>
        string GetFullPath()
        {
            if (string.IsNullOrEmpty(ContentRootFolder) ||
                !Directory.Exists(ContentRootFolder))
            {
                throw new Exception("A content root folder has either not been specified or does not exist");
            }

            string resMetaDataFolder = Path.Combine(ContentRootFolder, "ResourceMetaData");
            if (!Directory.Exists(resMetaDataFolder))
            {
                Directory.CreateDirectory(resMetaDataFolder);
            }

            return Path.Combine(resMetaDataFolder, mFilename);
        }

        /// <summary>
        /// The copy is built by reloading this group's file from disk, not from the in-memory
        /// collection, so it holds only what was last saved. Rename then writes the copy under the
        /// new name.
        /// </summary>
        public ResourceManager DeepCopy(string newName)
        {
            ResourceManager res = new ResourceManager(mGroupName);
            res.Rename(newName);

            return res;
        }

        /// <summary>
        /// Updates the name and filename, then saves at once under the new filename; the shown code
        /// does not delete the file stored under the old name.
        /// </summary>
        public void Rename(string newName)
        {
            mGroupName = newName;
            mFilename = "Res_" + mGroupName + ".dat";
            SaveResources();
        }

        /// <summary>
        /// OpenOrCreate creates a missing file with zero length, and a zero-length file yields an
        /// empty collection instead of a deserialization error.
        /// </summary>
        public void LoadResources(string filename)
        {
            using (FileStream fs = new FileStream(filename, FileMode.OpenOrCreate))
            {
                if (fs.Length > 0)
                {
                    DataContractSerializer ser = new DataContractSerializer(typeof(ResourceCollection));
                    mResources = ser.ReadObject(fs) as ResourceCollection;
                }
                else
                {
                    mResources = new ResourceCollection();
                }
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so a shorter collection leaves no stale
        /// bytes from an earlier save.
        /// </summary>
        public void SaveResources()
        {
            string filename = GetFullPath();
            using (FileStream fs = new FileStream(filename, FileMode.Create))
            {
                DataContractSerializer ser = new DataContractSerializer(typeof(ResourceCollection));
                ser.WriteObject(fs, mResources);
            }

            // Builds a second XML listing of textures with their regions and animations, then
            // sounds and models; particle resources are not written to it.
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmlDeclaration = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            doc.AppendChild(xmlDeclaration);

            XmlElement rootNode = doc.CreateElement("Resources");
            // TextureResources is iterated without a null check, unlike the audio and model
            // dictionaries below, so it must be non-null for a save to succeed.
            foreach (KeyValuePair<string, TextureResource> textureValuePair in mResources.TextureResources)
            {
                XmlElement textureNode = doc.CreateElement("Texture");
                textureNode.SetAttribute("ID", textureValuePair.Value.ResourceID);
                textureNode.SetAttribute("TextureFilenameWithPath", textureValuePair.Value.TextureFilenameWithPath);

                XmlElement regions = doc.CreateElement("Regions");
                foreach (KeyValuePair<string, RegionDefinition> regionValuePair in textureValuePair.Value.Regions)
                {
                    XmlElement region = doc.CreateElement("Region");
                    region.SetAttribute("Key", regionValuePair.Key);
                    region.SetAttribute("RegionRect", regionValuePair.Value.Region.ToString());
                    region.SetAttribute("Handle", regionValuePair.Value.Handle.ToString());

                    XmlElement customParams = doc.CreateElement("CustomParams");
                    // A null CustomParams still produces an empty CustomParams element, so every
                    // Region has the same child layout.
                    if (regionValuePair.Value.CustomParams != null)
                    {
                        foreach (KeyValuePair<string, float> customParamValuePair in regionValuePair.Value.CustomParams)
                        {
                            XmlElement customParam = doc.CreateElement("Param");
                            customParam.SetAttribute("Key", customParamValuePair.Key);
                            customParam.SetAttribute("Value", customParamValuePair.Value.ToString());
                            customParams.AppendChild(customParam);
                        }
                    }
                    region.AppendChild(customParams);

                    XmlElement anims = doc.CreateElement("Anims");
                    // Animations has no null check and must be non-null for every region.
                    foreach (KeyValuePair<string, Animation2DDefinition> animValuePair in regionValuePair.Value.Animations)
                    {
                        XmlElement anim = doc.CreateElement("Anim");
                        anim.SetAttribute("Key", animValuePair.Key.ToString());
                        anim.SetAttribute("Offset", animValuePair.Value.Offset.ToString());
                        anim.SetAttribute("CellWidth", animValuePair.Value.CellWidth.ToString());
                        anim.SetAttribute("CellHeight", animValuePair.Value.CellHeight.ToString());
                        anim.SetAttribute("Columns", animValuePair.Value.Columns.ToString());
                        anim.SetAttribute("Frames", animValuePair.Value.Frames.ToString());
                        anim.SetAttribute("FPS", animValuePair.Value.FPS.ToString());
                        // The loop behaviour is stored as its integer value rather than its name.
                        anim.SetAttribute("LoopBehaviour", ((int)animValuePair.Value.LoopBehaviour).ToString());
                        anim.SetAttribute("RaiseStatusEvent", animValuePair.Value.RaiseStatusEvent.ToString());
                        anim.SetAttribute("KeyFrame", animValuePair.Value.KeyFrame.ToString());

                        anims.AppendChild(anim);
                    }
                    region.AppendChild(anims);

                    regions.AppendChild(region);
                }
                textureNode.AppendChild(regions);

                rootNode.AppendChild(textureNode);
            }

            // The audio dictionary may be null, since AddAudioResource only creates it when the
            // first sound is added.
            if (mResources.AudioResources != null)
            {
                foreach (KeyValuePair<string, AudioResource> soundValuePair in mResources.AudioResources)
                {
                    XmlElement soundNode = doc.CreateElement("Sound");
                    soundNode.SetAttribute("ID", soundValuePair.Value.ResourceID);
                    soundNode.SetAttribute("Volume", soundValuePair.Value.Volume.ToString());
                    soundNode.SetAttribute("Pitch", soundValuePair.Value.Pitch.ToString());
                    soundNode.SetAttribute("Loop", soundValuePair.Value.Loop.ToString());
                    soundNode.SetAttribute("Instance", soundValuePair.Value.Instance.ToString());
                    soundNode.SetAttribute("IsSong", soundValuePair.Value.IsSong.ToString());
                    soundNode.SetAttribute("MinPitchVar", soundValuePair.Value.MinPitchVariant.ToString());
                    soundNode.SetAttribute("MaxPitchVar", soundValuePair.Value.MaxPitchVariant.ToString());
                    soundNode.SetAttribute("MinVolumeVar", soundValuePair.Value.MinVolumeVariant.ToString());
                    soundNode.SetAttribute("MaxVolumeVar", soundValuePair.Value.MaxVolumeVariant.ToString());
                    soundNode.SetAttribute("MaxInstances", soundValuePair.Value.MaxInstances.ToString());
                    soundNode.SetAttribute("SoundFilenameWithPath", soundValuePair.Value.SoundFilenameWithPath);
                    rootNode.AppendChild(soundNode);
                }
            }

            // The model dictionary is skipped when null, so a group without models still saves.
            if (mResources.ModelResources != null)
            {
                foreach (KeyValuePair<string, ModelResource> modelValuePair in mResources.ModelResources)
                {
                    XmlElement modelNode = doc.CreateElement("Model");
                    modelNode.SetAttribute("ID", modelValuePair.Value.ResourceID);
                    modelNode.SetAttribute("TextureFilenameWithPath", modelValuePair.Value.TextureFilenameWithPath);
                    rootNode.AppendChild(modelNode);
                }
            }

            doc.AppendChild(rootNode);

            // The listing sits beside the data file under the same name, for example
            // "Res_Menu.dat" becomes "Res_Menu.xml".
            string debugFilename = filename.Replace(".dat", ".xml");
            doc.Save(debugFilename);
        }

        /// <summary>
        /// A duplicate ID is ignored without error and leaves the existing entry untouched. On
        /// insert the resource's ResourceID is overwritten with the key, so the key and the stored
        /// ID stay equal.
        /// </summary>
        public void AddParticleResource(string ID, ParticleResource resource)
        {
            if (!mResources.ParticleResources.ContainsKey(ID))
            {
                resource.ResourceID = ID;
                mResources.ParticleResources.Add(ID, resource);
            }
        }

        /// <summary>
        /// Same rule as particles: the first resource added under an ID wins, and its ResourceID is
        /// set to that key.
        /// </summary>
        public void AddTextureResource(string ID, TextureResource resource)
        {
            if (!mResources.TextureResources.ContainsKey(ID))
            {
                resource.ResourceID = ID;
                mResources.TextureResources.Add(ID, resource);
            }
        }

        /// <summary>
        /// Removing an ID that is not present does nothing.
        /// </summary>
        public void RemoveTextureResource(string resourceID)
        {
            if (mResources.TextureResources.ContainsKey(resourceID))
            {
                mResources.TextureResources.Remove(resourceID);
            }
        }

        /// <summary>
        /// Searches only the texture and audio dictionaries, textures first, so an ID found among
        /// the textures is never looked up in audio. The entry is removed before it is re-added
        /// under newID, so a newID that is already taken makes Add throw after the old key has
        /// already been removed.
        /// </summary>
        public void RenameResource(string resourceID, string newID)
        {
            if (mResources.TextureResources.ContainsKey(resourceID))
            {
                TextureResource res = mResources.TextureResources[resourceID];
                mResources.TextureResources.Remove(resourceID);

                // ResourceID is updated along with the key to keep the two equal.
                res.ResourceID = newID;
                mResources.TextureResources.Add(newID, res);
            }
            else if (mResources.AudioResources != null && mResources.AudioResources.ContainsKey(resourceID))
            {
                AudioResource res = mResources.AudioResources[resourceID];
                mResources.AudioResources.Remove(resourceID);

                res.ResourceID = newID;
                mResources.AudioResources.Add(newID, res);
            }
        }

        /// <summary>
        /// Creates the audio dictionary on first use, which is why other audio code checks it for
        /// null.
        /// </summary>
        public void AddAudioResource(string ID, AudioResource resource)
        {
            if (mResources.AudioResources == null)
            {
                mResources.AudioResources = new Dictionary<string, AudioResource>();
            }

            if (!mResources.AudioResources.ContainsKey(ID))
            {
                resource.ResourceID = ID;
                mResources.AudioResources.Add(ID, resource);
            }
        }

        public void RemoveAudioResource(string resourceID)
        {
            if (mResources.AudioResources != null && mResources.AudioResources.ContainsKey(resourceID))
            {
                mResources.AudioResources.Remove(resourceID);
            }
        }

        /// <summary>
        /// Returns null for an unknown ID rather than throwing, so callers must check the result.
        /// </summary>
        public TextureResource GetTextureResource(string resourceID)
        {
            if (mResources.TextureResources.ContainsKey(resourceID))
            {
                return mResources.TextureResources[resourceID];
            }
            else
                return null;
        }

        /// <summary>
        /// Unlike SaveResources, this does not check ModelResources for null, so the dictionary
        /// must exist before a lookup.
        /// </summary>
        public ModelResource GetModelResource(string resourceID)
        {
            if (mResources.ModelResources.ContainsKey(resourceID))
            {
                return mResources.ModelResources[resourceID];
            }
            else
                return null;
        }
    }
}
