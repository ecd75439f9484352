// Stand-in for the Navisworks host's clash detective (clash tests and results, the current-issue state and the clash pane's view models).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Interop;
using Autodesk.Navisworks.Api.Plugins;

namespace Autodesk.Navisworks.Api.Clash
{
    public interface IClashResult
    {
        bool HasSavedViewpoint { get; }
    }

    /// <summary>A clash test: a group of clash results (possibly in sub-groups).</summary>
    public class ClashTest : GroupItem
    {
        protected override SavedItem CreateEmpty() => new ClashTest();
    }

    /// <summary>One clash between model items, with the viewpoint saved for it if any.</summary>
    public class ClashResult : SavedItem, IClashResult
    {
        public Viewpoint Viewpoint { get; set; }

        public bool HasSavedViewpoint => Viewpoint != null;

        public ModelItemCollection Items { get; } = new ModelItemCollection();

        protected override SavedItem CreateEmpty() => new ClashResult();

        protected override void CopyContentTo(SavedItem copy)
        {
            ((ClashResult)copy).Viewpoint = Viewpoint?.CreateCopy();
            ((ClashResult)copy).Items.AddRange(Items);
        }
    }
}

namespace Autodesk.Navisworks.Api.Interop
{
    /// <summary>The state of the active document.</summary>
    public class LcOpState
    {
        private static readonly Dictionary<Document, LcOpState> States = new Dictionary<Document, LcOpState>();

        private LcOpState(Document document)
        {
            Document = document;
        }

        internal Document Document { get; }

        internal LcClCurrentIssue CurrentIssue { get; set; }

        public static LcOpState GetActiveInstance()
        {
            var document = Application.ActiveDocument;
            if (!States.TryGetValue(document, out var state))
                States[document] = state = new LcOpState(document);
            return state;
        }
    }

    /// <summary>The clash result currently picked in the clash pane.</summary>
    public class LcClCurrentIssue
    {
        private SavedItem _current;

        public static LcClCurrentIssue GetInstance(LcOpState state) => state.CurrentIssue ??= new LcClCurrentIssue();

        public SavedItem GetCurrentIssueAsSavedItem() => _current;

        public void ClearCurrentIssue() => _current = null;

        public void SetCurrentIssueFromSavedItem(SavedItem item) => _current = item;
    }
}

namespace Autodesk.Navisworks.Clash
{
    /// <summary>The clash pane plug-in; it also hands out the pane's view models.</summary>
    [Plugin("ClashDockPane", "Navisworks")]
    public class ClashDockPane : DockPanePlugin
    {
        private static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        /// <summary>The pane's single instance of the given view model or service.</summary>
        public static T Resolve<T>() where T : class, new()
        {
            if (!Instances.TryGetValue(typeof(T), out var instance))
                Instances[typeof(T)] = instance = new T();
            return (T)instance;
        }
    }

    public class ResultsTab
    {
    }

    public class ClashWindowVM
    {
        public Type ActiveTab { get; private set; }

        private void SetActiveTab(Type tab) => ActiveTab = tab;
    }

    public class UIService
    {
        public ClashTestVM CurrentTest { get; set; }
    }

    public class TestsVM
    {
        public ClashTestsService Service { get; } = new ClashTestsService();
    }

    public class ClashTestVM
    {
        public ClashTestVM(ClashTest test)
        {
            Test = test;
        }

        public ClashTest Test { get; }
    }

    public class ClashTestVMCollection
    {
        private readonly List<ClashTestVM> _tests = new List<ClashTestVM>();

        public IEnumerable<ClashTestVM> Items => _tests;

        public void Add(ClashTest test) => _tests.Add(new ClashTestVM(test));

        public ClashTestVM FindTestVmFromTest(ClashTest test) => _tests.FirstOrDefault(t => ReferenceEquals(t.Test, test));
    }

    /// <summary>The clash tests of the document and actions on the current clash.</summary>
    public class ClashTestsService
    {
        public ClashTestVMCollection Tests { get; } = new ClashTestVMCollection();

        /// <summary>The test, group or result with the Guid, or null.</summary>
        public object ResolveGuid(Guid guid)
        {
            SavedItem Find(SavedItem item)
            {
                if (item.Guid == guid)
                    return item;
                return item is GroupItem group ? group.Children.Select(Find).FirstOrDefault(i => i != null) : null;
            }

            return Tests.Items.Select(t => Find(t.Test)).FirstOrDefault(i => i != null);
        }

        private static ClashResult CurrentResult =>
            LcClCurrentIssue.GetInstance(LcOpState.GetActiveInstance()).GetCurrentIssueAsSavedItem() as ClashResult;

        /// <summary>Shows the current clash's saved viewpoint; false without one.</summary>
        public bool LoadCurrentResultView()
        {
            var result = CurrentResult;
            if (result?.Viewpoint == null)
                return false;
            Application.ActiveDocument.ActiveView.CopyViewpointFrom(result.Viewpoint);
            return true;
        }

        /// <summary>Fits the view to the current clash's items.</summary>
        public void FocusOnCurrentClash()
        {
            var result = CurrentResult;
            if (result == null)
                return;
            var box = BoundingBox3D.Empty;
            foreach (var item in result.Items)
                box = box.Extend(item.BoundingBox());
            var viewpoint = Application.ActiveDocument.CurrentViewpoint.CreateCopy();
            viewpoint.ZoomBox(box);
            Application.ActiveDocument.CurrentViewpoint.CopyFrom(viewpoint);
        }
    }
}
