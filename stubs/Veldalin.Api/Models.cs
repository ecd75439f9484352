// Stand-in for the platform client's models (the real client library is not served); JSON is snake_case.
using System;
using System.Collections.Generic;

namespace Veldalin.Api.Models
{
    public class OAuthSession
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string TokenType { get; set; }
        public long ExpiresIn { get; set; }
        public long CreatedAt { get; set; }
    }

    public class User { public long Id { get; set; } public string Login { get; set; } public string Name { get; set; } }
    public class Company { public long Id { get; set; } public string Name { get; set; } }

    public class Project
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string DisplayName { get; set; }
    }

    public class PermissionsParameters { public bool FilterCorrespondenceTypes { get; set; } }
    public class PermissionManifest { public PermissionTool[] Tools { get; set; } }
    public class PermissionTool { public string Name { get; set; } public string FriendlyName { get; set; } public UserAccessLevel UserAccessLevel { get; set; } }
    public class UserAccessLevel { public string Name { get; set; } }

    public interface IExtractsBase
    {
        XmlExtract[] XmlExtracts { get; }
        PdfTemplate PdfTemplate { get; }
    }

    public class ExtractsBase : IExtractsBase
    {
        public XmlExtract[] XmlExtracts { get; set; }
        public PdfTemplate PdfTemplate { get; set; }
    }

    public class XmlExtract { public long? Id { get; set; } public string Name { get; set; } public string Xml { get; set; } }
    public class PdfTemplate { public string Url { get; set; } public string Uuid { get; set; } public string Name { get; set; } }

    public class Form
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string TemplateName { get; set; }
        public DateTime? CreatedAt { get; set; }
        public FileAttachment Attachment { get; set; }
    }

    public class FileAttachment { public string Filename { get; set; } public string Url { get; set; } }

    public class Folder
    {
        public long Id { get; set; }
        public long? ParentId { get; set; }
        public string Name { get; set; }
        public bool HasChildren { get; set; }
        public List<Folder> Folders { get; set; } = new List<Folder>();
        public List<FolderFile> Files { get; set; } = new List<FolderFile>();
    }

    public class FolderFile { public long Id { get; set; } public string Name { get; set; } public List<FileVersion> FileVersions { get; set; } = new List<FileVersion>(); }
    public class FileVersion { public ProstoreFile ProstoreFile { get; set; } }
    public class ProstoreFile { public string Url { get; set; } public string Filename { get; set; } }

    public class DrawingArea { public long Id { get; set; } public string Name { get; set; } public DrawingSet[] DrawingSets { get; set; } = new DrawingSet[0]; }
    public class DrawingSet { public long Id { get; set; } public string Name { get; set; } }
    public class DrawingDiscipline { public long Id { get; set; } public string Name { get; set; } }

    public class DrawingRevision
    {
        public long Id { get; set; }
        public string Number { get; set; }
        public string Title { get; set; }
        public string RevisionNumber { get; set; }
        public DrawingSet DrawingSet { get; set; }
        public DrawingDiscipline DrawingDiscipline { get; set; }
    }

    public class SketchList { public Sketch[] Sketches { get; set; } = new Sketch[0]; }
    public class Sketch { public FileAttachment Attachment { get; set; } public string MarkupAttachmentDisplayName { get; set; } }
    public class MarkupLayer { public long Id { get; set; } public bool IsPublic { get; set; } }

    public class PdfDownloadPagePostBody { public PdfDownloadPagePostBodyPdfDownloadPage PdfDownloadPage { get; set; } }
    public class PdfDownloadPagePostBodyPdfDownloadPage { public long[] MarkupLayerIds { get; set; } }
    public class PdfDownloadPageComplete { public long? Id { get; set; } public string Status { get; set; } public string Error { get; set; } public string Url { get; set; } }

    public class Album { public long? Id { get; set; } public string Name { get; set; } }
    public class Photo { public long Id { get; set; } public string Name { get; set; } public string FullUrl { get; set; } }
    public class SpecificationDivision { public long Id { get; set; } public string Number { get; set; } public string Description { get; set; } }
    public class SpecificationSectionRevision { public long Id { get; set; } public string Description { get; set; } public string Revision { get; set; } public string Url { get; set; } }

    public class BulkAnalyticObject { public long? CompanyId { get; set; } public AnalyticEvent[] AnalyticEvents { get; set; } }

    public class AnalyticEvent
    {
        public string Key { get; set; }
        public IReadOnlyDictionary<string, object> Properties { get; set; }
        public long ProjectId { get; set; }
        public string AppVersion { get; set; }
        public string OsVersion { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }
}
