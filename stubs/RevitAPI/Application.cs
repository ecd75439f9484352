// Stand-in for the host's application objects (Autodesk.Revit.ApplicationServices): version, start-up and document-open events, the open document.
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>The application as a plug-in sees it while it starts.</summary>
    public class ControlledApplication
    {
        public string VersionName { get; }

        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;

        protected ControlledApplication(string versionName)
        {
            VersionName = versionName;
        }

        protected void OnApplicationInitialized(Application sender) =>
            ApplicationInitialized?.Invoke(sender, new ApplicationInitializedEventArgs());

        protected void OnDocumentOpened(Application sender, Document document) =>
            DocumentOpened?.Invoke(sender, new DocumentOpenedEventArgs(document));
    }

    /// <summary>The running application; the host's part (Initialize, OpenDocument) raises its events.</summary>
    public class Application : ControlledApplication
    {
        public Application(string versionName) : base(versionName) { }

        /// <summary>The document in front, or null.</summary>
        public Document ActiveDocument { get; private set; }

        /// <summary>Start-up is over: raises ApplicationInitialized.</summary>
        public void Initialize() => OnApplicationInitialized(this);

        /// <summary>Makes the document the active one and raises DocumentOpened.</summary>
        public void OpenDocument(Document document)
        {
            ActiveDocument = document;
            OnDocumentOpened(this, document);
        }
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class ApplicationInitializedEventArgs : EventArgs { }

    public class DocumentOpenedEventArgs : EventArgs
    {
        public DocumentOpenedEventArgs(Document document) { Document = document; }

        public Document Document { get; }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    /// <summary>How a command may change the document.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }

        public TransactionMode Mode { get; }
    }
}
