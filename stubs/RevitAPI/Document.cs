// Stand-in for the host's document model (Autodesk.Revit.DB): a document holding elements, ids, categories, parameters and the collector that reads them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A model: its elements, file path and location. Add is the host's way of filling it.</summary>
    public class Document
    {
        private readonly List<Element> _elements = new List<Element>();

        public Document(string pathName = "")
        {
            PathName = pathName;
        }

        /// <summary>Empty while the document has never been saved.</summary>
        public string PathName { get; }

        public ProjectLocation ActiveProjectLocation { get; set; } = new ProjectLocation(Transform.Identity);

        internal IEnumerable<Element> Elements => _elements;

        public Element GetElement(ElementId id) => _elements.FirstOrDefault(e => e.Id == id);

        /// <summary>Gives the element the next id and puts it in the document.</summary>
        public T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(_elements.Count + 1);
            _elements.Add(element);
            return element;
        }
    }

    public class ElementId
    {
        public static ElementId InvalidElementId { get; } = new ElementId(-1);

        public ElementId(int value) { IntegerValue = value; }

        public int IntegerValue { get; }

        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;

        public override int GetHashCode() => IntegerValue;

        public override string ToString() => IntegerValue.ToString(CultureInfo.InvariantCulture);

        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class Element
    {
        private ElementId _typeId = ElementId.InvalidElementId;

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public virtual string Name { get; set; }
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public Category Category { get; set; }
        public ParameterSet Parameters { get; } = new ParameterSet();

        /// <summary>
        /// Nothing in the stub ever sets the type id, so this always gives InvalidElementId. Revit
        /// gives the id of the element's type wherever the element has one.
        /// </summary>
        public ElementId GetTypeId() => _typeId;
    }

    public class ElementType : Element
    {
        public string FamilyName { get; set; }
    }

    public class Level : Element
    {
        /// <summary>Height above the level's elevation base.</summary>
        public double Elevation { get; set; }

        /// <summary>Height above the internal origin.</summary>
        public double ProjectElevation { get; set; }
    }

    public class Grid : Element
    {
        private readonly double _bottom;
        private readonly double _top;

        /// <summary>A grid line along the curve, spanning heights bottom to top.</summary>
        public Grid(Curve curve, double bottom, double top)
        {
            Curve = curve;
            _bottom = bottom;
            _top = top;
        }

        public Curve Curve { get; }

        /// <summary>The box the grid fills: its curve's plan extent, from bottom to top.</summary>
        public Outline GetExtents()
        {
            XYZ a = Curve.GetEndPoint(0), b = Curve.GetEndPoint(1);
            return new Outline(new XYZ(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), _bottom),
                               new XYZ(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), _top));
        }
    }

    public class SpatialElement : Element
    {
        public Level Level { get; set; }
    }

    public class Category
    {
        public Category(BuiltInCategory builtInCategory, string name)
        {
            Id = new ElementId((int)builtInCategory);
            Name = name;
        }

        public ElementId Id { get; }
        public string Name { get; }
    }

    public enum BuiltInCategory
    {
        /// <summary>
        /// These numbers run on from -1001 one by one and are not Revit's own values for these
        /// categories, so category ids built from them differ from those in a real model.
        /// </summary>
        OST_Casework = -1001,
        OST_Ceilings,
        OST_CurtainWallPanels,
        OST_CurtainWallMullions,
        OST_Doors,
        OST_Floors,
        OST_FurnitureSystems,
        OST_GenericModel,
        OST_LightingFixtures,
        OST_Mass,
        OST_Parking,
        OST_Planting,
        OST_PlumbingFixtures,
        OST_Roofs,
        OST_Site,
        OST_SpecialityEquipment,
        OST_Stairs,
        OST_RailingTopRail,
        OST_Topography,
        OST_Walls,
        OST_Windows,
        OST_StairsRailing,
    }

    public enum StorageType { None, Integer, Double, String, ElementId }

    /// <summary>Identifies a kind of data, compared by its text.</summary>
    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId) { TypeId = typeId; }

        public string TypeId { get; }

        public override bool Equals(object obj) => obj is ForgeTypeId other && other.TypeId == TypeId;

        public override int GetHashCode() => TypeId?.GetHashCode() ?? 0;

        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }

    public static class SpecTypeId
    {
        public static class Boolean
        {
            public static ForgeTypeId YesNo { get; } = new ForgeTypeId("bool.yesno");
        }
    }

    public class Definition
    {
        private readonly ForgeTypeId _dataType;

        public Definition(string name, ForgeTypeId dataType = null)
        {
            Name = name;
            _dataType = dataType;
        }

        public string Name { get; }

        public ForgeTypeId GetDataType() => _dataType;
    }

    /// <summary>One named value of an element, stored as one of the StorageType kinds.</summary>
    public class Parameter
    {
        private readonly object _value;

        public Parameter(Definition definition, StorageType storageType, object value = null)
        {
            Definition = definition;
            StorageType = storageType;
            _value = value;
        }

        public Definition Definition { get; }
        public StorageType StorageType { get; }

        public string AsString() => _value as string;

        public int AsInteger() => _value is int i ? i : 0;

        public ElementId AsElementId() => _value as ElementId ?? ElementId.InvalidElementId;

        /// <summary>The value as text, numbers in invariant culture; null when there is none.</summary>
        public string AsValueString() => _value == null ? null : Convert.ToString(_value, CultureInfo.InvariantCulture);
    }

    public class ParameterSet : IEnumerable
    {
        private readonly List<Parameter> _parameters = new List<Parameter>();

        public IEnumerator GetEnumerator() => _parameters.GetEnumerator();

        public bool Insert(Parameter parameter)
        {
            _parameters.Add(parameter);
            return true;
        }
    }

    /// <summary>The elements a command was given.</summary>
    public class ElementSet { }

    public abstract class ElementFilter
    {
        public abstract bool PassesElement(Element element);
    }

    /// <summary>Passes elements whose category is one of the given ones.</summary>
    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly HashSet<int> _categories;

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories)
        {
            _categories = new HashSet<int>(categories.Select(c => (int)c));
        }

        public override bool PassesElement(Element element) =>
            element.Category != null && _categories.Contains(element.Category.Id.IntegerValue);
    }

    /// <summary>Reads a document's elements through the filters applied to it.</summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;

        public FilteredElementCollector(Document document)
        {
            _elements = document.Elements;
        }

        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !(e is ElementType));

        public FilteredElementCollector OfClass(Type type) => Where(type.IsInstanceOfType);

        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesElement);

        private FilteredElementCollector Where(Func<Element, bool> predicate)
        {
            _elements = _elements.Where(predicate);
            return this;
        }

        /// <summary>
        /// Each enumeration runs the filters afresh over the document's current elements. With no
        /// filter applied this yields every element, whereas Revit's collector throws when iterated
        /// without a filter.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() => _elements.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement { }
}
