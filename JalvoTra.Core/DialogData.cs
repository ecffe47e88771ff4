/*
 * Holds dialog definitions keyed by HintDialogIDS and picks the ones that apply to a game type and
 * level by matching enum names. It can also serialize the whole object to indented XNA
 * intermediate XML. Dialogs must be assigned before either lookup runs. SetupInitialGameData
 * builds a one-entry set with a single centred endurance story panel at start level 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using System.IO;
using System.Xml;

namespace JalvoTra.Core
{
    /// <summary>
    /// Contains all dialog information in a game.
    /// </summary>
    public class DialogData
    {
        public Dictionary<HintDialogIDS, DialogDefinition> Dialogs;

        public DialogData()
        {

        }

        private void SetupInitialGameData()
        {
            Dialogs = new Dictionary<HintDialogIDS, DialogDefinition>();

            // TUTORIALS
            // Start Hints - Endurance
            List<DialogPanelDefinition> panels = new List<DialogPanelDefinition>();
            panels.Add(new DialogPanelDefinition(PanelAlignment.Centre, PanelJustification.Centre, "DUMMYTEXTID", "", new Vector2(0.2f, 0.6f), new Vector2(0.2f, 0.2f)));
            DialogDefinition enduranceStoryHints = new DialogDefinition() {Panels = panels, StartLevel = 0 };
            Dialogs.Add(HintDialogIDS.EnduranceStory, enduranceStoryHints);
        }

        /// <summary>
        /// Keeps entries whose HintDialogIDS name starts with the game type's name, ignoring case,
        /// so GameType.Endurance matches EnduranceStory. An entry passes if its StartLevel equals
        /// level, or if its StartLevel is 0 and specificLevelOnly is false. Example: with level 3,
        /// a StartLevel 0 entry is returned only when specificLevelOnly is false.
        /// </summary>
        public List<DialogDefinition> GetDialogs(GameType gameType, int level, bool specificLevelOnly)
        {
            List<DialogDefinition> list = new List<DialogDefinition>();

            foreach (KeyValuePair<HintDialogIDS, DialogDefinition> pair in Dialogs)
            {
                string name = Enum.GetName(typeof(HintDialogIDS), pair.Key);
                string game = Enum.GetName(typeof(GameType), gameType);

                if (name.ToLower().StartsWith(game.ToLower()))
                {
                    if (level == pair.Value.StartLevel || (pair.Value.StartLevel == 0 && !specificLevelOnly))
                    {
                        list.Add(pair.Value);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Unlike GetDialogs, this needs an exact, case-sensitive name of StatScreen followed by
        /// the game type, such as StatScreenEndurance. It returns an empty list when no entry
        /// matches.
        /// </summary>
        public List<DialogDefinition> GetStatDialog(GameType gameType)
        {
            List<DialogDefinition> list = new List<DialogDefinition>();

            foreach (KeyValuePair<HintDialogIDS, DialogDefinition> pair in Dialogs)
            {
                string name = Enum.GetName(typeof(HintDialogIDS), pair.Key);

                if (name == ("StatScreen" + gameType.ToString()))
                {
                    list.Add(pair.Value);
                }
            }

            return list;
        }

        /// <summary>
        /// Convert the dialog data to an Xml string.
        /// </summary>
        public string ToXnaXml()
        {
            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);

            writer.Formatting = Formatting.Indented;

            IntermediateSerializer.Serialize(writer, this, "simple");

            // Flushing pushes the writer's buffered bytes into the stream. The rewind then lets
            // the reader start at the first byte rather than at the end.
            writer.Flush();

            stream.Seek(0, SeekOrigin.Begin);
            TextReader reader = new StreamReader(stream);

            return reader.ReadToEnd();
        }
    }
}
