/*
 * Pairs a dialog's ordered panel list with an integer start level.
 */
using System.Collections.Generic;

namespace JalvoTra.Core
{
    public struct DialogDefinition
    {
        public List<DialogPanelDefinition> Panels;
        
        public int StartLevel;
    }
}
