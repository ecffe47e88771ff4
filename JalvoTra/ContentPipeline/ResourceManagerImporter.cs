/*
 * Turns a Res_<group>.dat file into a ResourceManager. The group name is the file name without its
 * extension and without a leading "Res_". The manager then reads the file itself, and
 * ResourceManagerProcessor is the default next step.
 */
using System.IO;
using Microsoft.Xna.Framework.Content.Pipeline;
using VallaTo.ResourceComponent;

namespace JalvoTra.ContentPipeline
{
    /// <summary>
    /// Imports a Res_&lt;group&gt;.dat file, the ResourceCollection data contract that
    /// ResourceManager.SaveResources writes, through ResourceManager.LoadResources.
    /// </summary>
    [ContentImporter(".dat", DisplayName = "ResourceManager Importer - VallaTo", DefaultProcessor = "ResourceManagerProcessor")]
    public class ResourceManagerImporter : ContentImporter<ResourceManager>
    {
        public override ResourceManager Import(string filename, ContentImporterContext context)
        {
            // Res_Forest.dat holds group Forest.
            string groupName = Path.GetFileNameWithoutExtension(filename);
            if (groupName.StartsWith("Res_"))
            {
                // A name that does not start with "Res_" is used whole as the group name. The
                // check is case-sensitive.
                groupName = groupName.Substring(4);
            }

            ResourceManager resources = new ResourceManager(groupName, false);
            resources.LoadResources(filename);
            return resources;
        }
    }
}
