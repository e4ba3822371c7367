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

        public static Func<IWCommand> CreateImportCmd = () => new daldaTia.iwCommands.WImportCmd();

        public static Func<IWCommand> CreateDocImportCmd = () => new daldaTia.iwCommands.WDocImportCmd();

        public static Func<IWCommand> CreateFileSaveCmd = () => new daldaTia.iwCommands.WFileSaveCmd();

        public static Func<IWCommand> CreateRemoveSmartDocumentTagCmd = () => new daldaTia.iwCommands.WRemoveSmartDocumentTagCmd();

        public static Func<IWSaveAttAsVersionCmd> CreateSaveAttAsVerCmd = () => new daldaTia.iwCommands.WSaveAttAsVersionCmd();
    }
}
