/*
 * Holds the add-in's task pane collection: Initialize stores any non-null collection, and Instance
 * falls back to Globals.ThisAddIn.CustomTaskPanes when none is set yet.
 */
using Microsoft.Office.Tools;

namespace teldeRa
{
    public static class CustomTaskPanes
    {
        private static CustomTaskPaneCollection taskPanes;
        public static CustomTaskPaneCollection Instance
        {
            get
            {
                if (taskPanes == null)
                    taskPanes = Globals.ThisAddIn.CustomTaskPanes;

                return taskPanes;
            }
        }

        public static void Initialize(Microsoft.Office.Tools.CustomTaskPaneCollection panes)
        {
            if (panes != null)
                taskPanes = panes;
        }
    }
}
