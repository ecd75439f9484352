// Stand-in for the Navisworks host's COM bridge and COM interop types (ComApiBridge, InwOpState10, InwOpView, fragments, primitive callbacks), working on the active document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api.Interop.ComApi;

namespace Autodesk.Navisworks.Api.ComApi
{
    /// <summary>Hands out COM views of the active document's objects.</summary>
    public static class ComApiBridge
    {
        public static InwOpState10 State => new InwOpState10(Application.ActiveDocument);

        public static InwOaPath ToInwOaPath(ModelItem item) => new InwOaPath(item, PathOf(item));

        public static InwOpAnonView ToInwOpAnonView(Viewpoint viewpoint) => new InwOpAnonView(viewpoint.CreateCopy());

        /// <summary>The 1-based positions from the model down to the item.</summary>
        private static int[] PathOf(ModelItem item)
        {
            var steps = new List<int>();
            var current = item;
            while (current.Parent != null)
            {
                steps.Add(current.Parent.Children.ToList().IndexOf(current) + 1);
                current = current.Parent;
            }

            var models = Application.ActiveDocument.Models.ToList();
            steps.Add(models.FindIndex(m => ReferenceEquals(m.RootItem, current)) + 1);
            steps.Reverse();
            return steps.ToArray();
        }
    }
}

namespace Autodesk.Navisworks.Api.Interop.ComApi
{
    public enum nwEObjectType
    {
        eObjectType_nwOpView
    }

    public enum nwEVertexProperty
    {
        eNORMAL
    }

    /// <summary>Receives the primitives of a fragment.</summary>
    public interface InwSimplePrimitivesCB
    {
        void Triangle(InwSimpleVertex v1, InwSimpleVertex v2, InwSimpleVertex v3);

        void Line(InwSimpleVertex v1, InwSimpleVertex v2);

        void Point(InwSimpleVertex v1);

        void SnapPoint(InwSimpleVertex v1);
    }

    /// <summary>A vertex; coord and normal are 1-based float arrays of three.</summary>
    public interface InwSimpleVertex
    {
        object coord { get; }

        object normal { get; }
    }

    /// <summary>The state of the document as the COM interface sees it.</summary>
    public class InwOpState10
    {
        private readonly Document _document;

        internal InwOpState10(Document document)
        {
            _document = document;
        }

        public InwOpAnonView CurrentView => new InwOpAnonView(_document.CurrentViewpoint.CreateCopy());

        public InwSavedViewsColl SavedViews() => new InwSavedViewsColl(_document);

        public object ObjectFactory(nwEObjectType type, object arg1 = null, object arg2 = null)
        {
            switch (type)
            {
                case nwEObjectType.eObjectType_nwOpView:
                    return new InwOpView();
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>Shows the view's viewpoint in the active view.</summary>
        public void ApplyView(InwOpView view)
        {
            if (view?.anonview?.Viewpoint != null)
                _document.ActiveView.CopyViewpointFrom(view.anonview.Viewpoint);
        }
    }

    /// <summary>An unnamed viewpoint.</summary>
    public class InwOpAnonView
    {
        internal InwOpAnonView(Viewpoint viewpoint)
        {
            Viewpoint = viewpoint;
        }

        internal Viewpoint Viewpoint { get; }
    }

    /// <summary>A named viewpoint, to be added to the saved views; with ApplyMaterialAttribs it keeps the items' colour overrides.</summary>
    public class InwOpView
    {
        public string name { get; set; }

        public InwOpAnonView anonview { get; set; }

        public bool ApplyHideAttribs { get; set; }

        public bool ApplyMaterialAttribs { get; set; }
    }

    /// <summary>The document's top-level saved viewpoints, 1-based.</summary>
    public class InwSavedViewsColl
    {
        private readonly Document _document;

        internal InwSavedViewsColl(Document document)
        {
            _document = document;
        }

        public int Count => _document.SavedViewpoints.Value.Count;

        public void Add(object view) => Insert(Count + 1, view);

        /// <summary>Stores the view as a saved viewpoint before the 1-based position.</summary>
        public void Insert(int index, object view)
        {
            var opView = (InwOpView)view;
            var saved = new SavedViewpoint(opView.anonview?.Viewpoint.CreateCopy() ?? _document.CurrentViewpoint.CreateCopy())
            {
                DisplayName = opView.name ?? string.Empty,
                Guid = Guid.NewGuid()
            };
            if (opView.ApplyMaterialAttribs)
            {
                foreach (var item in _document.Models.AllItems.Where(i => i.Geometry?.HasPermanentOverride == true))
                {
                    var geometry = item.Geometry;
                    saved.MaterialOverrides.Add(new ModelItemMaterialOverride(item, geometry.PermanentColorOrNull,
                        geometry.PermanentTransparency >= 0 ? geometry.PermanentTransparency : (double?)null));
                }
            }

            _document.SavedViewpoints.Insert(_document.SavedViewpoints.RootItem, index - 1, saved);
        }

        public void RemoveLast()
        {
            var items = _document.SavedViewpoints.Value;
            if (items.Count > 0)
                _document.SavedViewpoints.Remove(items[items.Count - 1]);
        }
    }

    /// <summary>The path of a model item: the 1-based positions from its model down to it.</summary>
    public class InwOaPath
    {
        private readonly ModelItem _item;
        private readonly int[] _steps;

        internal InwOaPath(ModelItem item, int[] steps)
        {
            _item = item;
            _steps = steps;
        }

        /// <summary>A 1-based int array of the path's steps.</summary>
        public object ArrayData
        {
            get
            {
                var array = Array.CreateInstance(typeof(int), new[] { _steps.Length }, new[] { 1 });
                for (var i = 0; i < _steps.Length; i++)
                    array.SetValue(_steps[i], i + 1);
                return array;
            }
        }

        /// <summary>The geometry fragments at and below the item.</summary>
        public IEnumerable Fragments() =>
            _item.DescendantsAndSelf
                .Where(i => i.Geometry != null)
                .Select(i => new InwOaFragment3(ReferenceEquals(i, _item) ? this : Autodesk.Navisworks.Api.ComApi.ComApiBridge.ToInwOaPath(i), i.Geometry))
                .ToList();
    }

    public class InwLTransform3f3
    {
        internal InwLTransform3f3(double[] rowMajor)
        {
            var array = Array.CreateInstance(typeof(double), new[] { 16 }, new[] { 1 });
            for (var i = 0; i < 16; i++)
                array.SetValue(rowMajor[i], i + 1);
            Matrix = array;
        }

        /// <summary>A 1-based array of 16 doubles; the translation is at 13 to 15.</summary>
        public object Matrix { get; }
    }

    /// <summary>The geometry of one item, in world coordinates.</summary>
    public class InwOaFragment3
    {
        private readonly ModelGeometry _geometry;

        internal InwOaFragment3(InwOaPath path, ModelGeometry geometry)
        {
            this.path = path;
            _geometry = geometry;
        }

        public InwOaPath path { get; }

        public object GetLocalToWorldMatrix() =>
            new InwLTransform3f3(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        /// <summary>Hands each triangle to the callback, with the face normal at each corner.</summary>
        public void GenerateSimplePrimitives(nwEVertexProperty properties, InwSimplePrimitivesCB callback)
        {
            foreach (var triangle in _geometry.Triangles)
            {
                var a = new Vector3D(triangle[1].X - triangle[0].X, triangle[1].Y - triangle[0].Y, triangle[1].Z - triangle[0].Z);
                var b = new Vector3D(triangle[2].X - triangle[0].X, triangle[2].Y - triangle[0].Y, triangle[2].Z - triangle[0].Z);
                var normal = a.Cross(b).Normalize();
                callback.Triangle(new SimpleVertex(triangle[0], normal), new SimpleVertex(triangle[1], normal), new SimpleVertex(triangle[2], normal));
            }
        }

        private sealed class SimpleVertex : InwSimpleVertex
        {
            public SimpleVertex(Point3D point, Vector3D normal)
            {
                coord = Floats(point.X, point.Y, point.Z);
                this.normal = Floats(normal.X, normal.Y, normal.Z);
            }

            public object coord { get; }

            public object normal { get; }

            private static Array Floats(double x, double y, double z)
            {
                var array = Array.CreateInstance(typeof(float), new[] { 3 }, new[] { 1 });
                array.SetValue((float)x, 1);
                array.SetValue((float)y, 2);
                array.SetValue((float)z, 3);
                return array;
            }
        }
    }
}
