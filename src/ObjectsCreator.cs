using System;

using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using Interop.IMANMAPI;

namespace teldeRa
{
    /// <summary>
    /// Makes the MAPI wrappers, context bags and server commands the add-in uses. Each maker is a
    /// field, called as CreateX() or CreateX.Invoke(), so that a test can put its own in.
    /// </summary>
    public static class ObjectsCreator
    {
        public static Func<MAPIExSession> CreateMAPISession = () => new MAPIExSession();

        public static Func<MAPIExFolder> CreateMAPIExFolder = () => MAPILoader.New_MAPIExFolder();

        public static Func<IWContextItems> CreateWContextItems = () => new WContextItems();

        // The command library has no import, document-import, file-save, remove-smart-tag or
        // save-as-version command yet; until it has, these makers report that.
        public static Func<IWCommand> CreateImportCmd = () => throw MissingCommand("import (.msg attachment into a folder)");

        public static Func<IWCommand> CreateDocImportCmd = () => throw MissingCommand("document import");

        public static Func<IWCommand> CreateFileSaveCmd = () => throw MissingCommand("file save");

        public static Func<IWCommand> CreateRemoveSmartDocumentTagCmd = () => throw MissingCommand("remove smart document tag");

        public static Func<IWSaveAttAsVersionCmd> CreateSaveAttAsVerCmd = () => throw MissingCommand("save attachment as version");

        private static Exception MissingCommand(string sCommand)
        {
            return new NotSupportedException("The " + sCommand + " command is not available.");
        }
    }
}
