/*
 * Exports the active Navisworks document's model tree to a PMF geometry file and a property store
 * through UnmanagedPmfMethods and PropertyInsert. A constructor picks the mode: geometry only,
 * properties only, or both, optionally limited by a section box. Start walks the tree depth first
 * with ExportModelItemF, which saves each item's properties and emits nested nodes, while
 * GetGeoMeshNode collects triangle fragments through a shared CallbackListener and writes them as
 * meshes. StartWithProperty does the same walk for properties alone. A single _objectCount numbers
 * items in visit order, and that number becomes both the node id and the property object id.
 * Lengths go out in feet, scaled by _unitScale, and far-off models are shifted by the section
 * box's minimum corner.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Interop.ComApi;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Application = Autodesk.Navisworks.Api.Application;
using BoundingBox3D = Autodesk.Navisworks.Api.BoundingBox3D;
using GroupItem = Autodesk.Navisworks.Api.GroupItem;
using MessageBox = System.Windows.Forms.MessageBox;
using PMFNodeType = Veldalin.Vdc.Navisworks.Helpers.PMFNodeType;

namespace Veldalin.Vdc.Navisworks.Exporter
{
	/// <summary>
	/// Holds the export state for one pass over the document. Construct it, call Start or
	/// StartWithProperty once, then Dispose it so the property store is released.
	/// </summary>
	internal class ExportPmf : IDisposable
	{
		/// <summary>
		/// Most recent non-empty display name. An item with an empty name is stored under this
		/// name, so it inherits the name of the last named item visited before it.
		/// </summary>
		private string _lastName = string.Empty;
		private CallbackListener _callbackListener;
		/// <summary>
		/// Per-item scratch list of fragment ranges filled and cleared inside GetGeoMeshNode. Start
		/// creates it, so the geometry path must not run before Start.
		/// </summary>
		private List<MeshIdx> _meshIndex;
		private readonly string _filePath = string.Empty;
		private readonly List<ModelItem> _modelItemList;
		protected PropertyInsert Property;
		/// <summary>
		/// Running id in depth-first visit order, incremented before an item is saved. The first
		/// item therefore gets id 1, and every split group node also takes an id.
		/// </summary>
		private ulong _objectCount;
		/// <summary>
		/// Denominator for ReportProgress, filled by CountModelItem before any export starts.
		/// </summary>
		private long _totalCount;
		private CancellationToken _cancellationToken;
		private readonly bool _exportProperty;
		/// <summary>
		/// Property category names skipped by SaveItemProperty. BlackListInit fills it at the start
		/// of each export entry point.
		/// </summary>
		private readonly HashSet<string> _blackList = new HashSet<string>();
		/// <summary>
		/// Nothing reassigns this, so names, categories and values always go through
		/// InsertStringMemory, and the string table is written once at the end of the run.
		/// </summary>
		private readonly bool storeStringInMemory = true;

		private bool _needApplyOffset;
		/// <summary>
		/// CheckSectionBoxBig shifts the model when any coordinate of the section box's minimum
		/// corner has an absolute value at or above this value.
		/// </summary>
		private readonly double offsetThreshold = 10000;
		private double _offsetX;
		private double _offsetY;
		private double _offsetZ;
		/// <summary>
		/// Multiplier from document units to feet, applied to every matrix entry and to the model
		/// offset. It stays 1 in the properties-only constructor.
		/// </summary>
		private readonly float _unitScale = 1;
		private Veldalin.Vdc.Navisworks.Helpers.DisplayUnit _displayUnit = Veldalin.Vdc.Navisworks.Helpers.DisplayUnit.Meters;
		private int _decimalPlace = 3;
		private int _fraction = 8;

		private readonly bool _enableSection;
		private readonly BoundingBox3D _sectionBox;
		/// <summary>
		/// Upper bound on direct children under one group node; ExportModelItemF splits larger
		/// child lists into intermediate group nodes of this size.
		/// </summary>
		private readonly int _childrenCountThreshold = 65535;


		/// <summary>
		/// With geo true, prepares a geometry-only export: there is no PropertyInsert and
		/// _exportProperty stays false, so SaveItemProperty is never reached from Start.
		/// SaveUnitSet is skipped here, so the display-unit defaults remain.
		/// </summary>
		public ExportPmf(string filePath, string path, bool geo)
		{
			if (geo)
			{
				_modelItemList = new List<ModelItem>();
				_objectCount = 0;

				UnmanagedPmfMethods._Init();
				_unitScale = (float)UnitConversion.ScaleFactor(Application.ActiveDocument.Units, Units.Feet);
				UnmanagedPmfMethods._SetUnit("Feet");
				_filePath = filePath;
				return;
			}
			// The properties-only setup never calls UnmanagedPmfMethods._Init and leaves _filePath
			// empty, so only StartWithProperty fits this mode.
			_modelItemList = new List<ModelItem>();
			_exportProperty = true;
			_objectCount = 0;
			Property = new PropertyInsert();
			Property.Init(path);
			SaveUnitSet();
		}


		/// <summary>
		/// Prepares a combined geometry and property export with no section box. With
		/// _enableSection false, IsNeedToProcess accepts every item, hidden ones included.
		/// </summary>
		public ExportPmf(string filePath, string sqlPath)
		{
			try
			{
				LogHelper.Log.Verbose("Starting ExportPmf without bounding box.");

				Property = new PropertyInsert();
				Property.Init(sqlPath);
				LogHelper.Log.Verbose("Sqlite initialize success.");

				_modelItemList = new List<ModelItem>();
				_unitScale = (float)UnitConversion.ScaleFactor(Application.ActiveDocument.Units, Units.Feet);
				SaveUnitSet();
				UnmanagedPmfMethods._Init();
				UnmanagedPmfMethods._SetUnit("Feet");
				_filePath = filePath;
				_exportProperty = true;
			}
			catch (Exception e)
			{
				LogHelper.Log.Error("ExportPmf error 1:", e);
				// Closes the SQLite store if it was already opened before the exception is
				// rethrown, so a failed constructor does not leave it open.
				Property?.Close();

				throw;
			}
		}

		/// <summary>
		/// Prepares a combined export limited to a section box. Items are filtered by
		/// IsNeedToProcess, and CheckSectionBoxBig may later derive a model offset from the box.
		/// </summary>
		public ExportPmf(string filePath, string sqlPath, double minX, double minY, double minZ, double maxX, double maxY, double maxZ)
		{
			try
			{
				LogHelper.Log.Verbose("Starting ExportPmf with bounding box.");

				Property = new PropertyInsert();
				Property.Init(sqlPath);
				LogHelper.Log.Verbose("Sqlite initialize success.");
				_enableSection = true;

				// A box whose six coordinates are all within tolerance of zero means no box:
				// _sectionBox stays null, so only hidden items are filtered out and no offset is
				// applied.
				if (Math.Abs(minX) < Veldalin.Vdc.Navisworks.Helpers.Constants.FloatComparisonTolerance 
				    && Math.Abs(minY) < Veldalin.Vdc.Navisworks.Helpers.Constants.FloatComparisonTolerance 
				    && Math.Abs(minZ) < Veldalin.Vdc.Navisworks.Helpers.Constants.FloatComparisonTolerance 
				    && Math.Abs(maxX) < Veldalin.Vdc.Navisworks.Helpers.Constants.FloatComparisonTolerance 
				    && Math.Abs(maxY) < Veldalin.Vdc.Navisworks.Helpers.Constants.FloatComparisonTolerance 
				    && Math.Abs(maxZ) < Veldalin.Vdc.Navisworks.Helpers.Constants.FloatComparisonTolerance)
				{
					_sectionBox = null;
				}
				else
				{
					_sectionBox = new BoundingBox3D(new Point3D(minX, minY, minZ), new Point3D(maxX, maxY, maxZ));
				}

				_modelItemList = new List<ModelItem>();
				// The scale factor is taken from the document's current units to feet. It must be
				// set before Start, because MatrixTransform and _SetModelOffSet both multiply by
				// it.
				_unitScale = (float)UnitConversion.ScaleFactor(Application.ActiveDocument.Units, Units.Feet);
				SaveUnitSet();
				UnmanagedPmfMethods._Init();
				UnmanagedPmfMethods._SetUnit("Feet");
				_filePath = filePath;
				_exportProperty = true;
				LogHelper.Log.Verbose("File initialize success.");
			}
			catch (Exception e)
			{
				LogHelper.Log.Error("ExportPmf error 2:", e);
				Property?.Close();
				throw;
			}
		}

		/// <summary>
		/// Reads the host's length display settings so FormatDoubleValue, FormatDoubleArea and
		/// FormatDoubleVolume match what the user sees. For example, ApiMajor 21 gives the version
		/// string "21.0", which goes to UnitConverter together with the runtime product name.
		/// </summary>
		private void SaveUnitSet()
		{
			var mainVersion = Application.Version.ApiMajor.ToString() + ".0";
			var productVersion = Application.Version.RuntimeProductName;
			LogHelper.Log.Verbose("Publish from: " + productVersion);
			UnitConverter.SetDisplayUnit(mainVersion, productVersion);
			_displayUnit = UnitConverter.GetEnumDisplayUnit();
            _fraction = UnitConverter.GetFractionNumber();
            _decimalPlace = UnitConverter.GetDecimalPlace();
            LogHelper.Log.Verbose(
                $"Current Unit Setting: DisplayUnit: {_displayUnit} , Fraction: {_fraction} , DecimalPlace: {_decimalPlace}");
        }

		/// <summary>
		/// The set is a HashSet, so calling this more than once adds no duplicates.
		/// </summary>
		private void BlackListInit()
		{
			_blackList.Add("Material");
			_blackList.Add("TimeLiner");
			_blackList.Add("Custom");
			_blackList.Add("DemolishedPhaseId");
			_blackList.Add("Transform");
			_blackList.Add("WorksetId");
            _blackList.Add("Revit Material");
            _blackList.Add("Autodesk Material");
        }


		/// <summary>
		/// Properties-only export: counts items, then saves every non-hidden item and its
		/// non-hidden descendants depth first. The string table must be inserted before Close,
		/// otherwise the ids written by InsertStringMemory would have no strings behind them.
		/// </summary>
		public void StartWithProperty()
		{
			try
			{
				BlackListInit();
				var activeDocument = Application.ActiveDocument;
				activeDocument.Models.RootItems.CopyTo(_modelItemList);

				// Hidden roots are skipped in the count and again in ExportModelItemProperty,
				// which keeps the two passes aligned.
				foreach (var item in _modelItemList)
				{
					if (item.IsHidden) continue;
					_totalCount++;
					CountModelItem(item);
				}

				foreach (var item in _modelItemList)
				{
					ExportModelItemProperty(item);
				}

				if (storeStringInMemory)
				{
					if (Property == null) throw new Exception("Property was null");
					Property.InsertStringTable();
				}

				Property?.Close();
			}
			catch (Exception e)
			{
				LogHelper.Log.Error("StartWithProperty error :", e);
				throw;
			}
		}

		/// <summary>
		/// Adds one for the item and recurses into its children, stopping at any item
		/// IsNeedToProcess rejects. A rejected group therefore removes its whole subtree from the
		/// total.
		/// </summary>
		private void CountModelItem(ModelItem item)
		{
			if (!IsNeedToProcess(item)) return;
			_totalCount++;
			foreach (ModelItem childItem in item.Children)
			{
				CountModelItem(childItem);
			}
		}

		public void AnalysisGeoSelection()
		{
		}

		/// <summary>
		/// Shows the COM path of the first selected item as integers joined by "/", for example
		/// "1/4/2/", to inspect the path arrays that GetGeoMeshNode compares.
		/// </summary>
		public void CheckPath()
		{
			var arr = (Array)Autodesk.Navisworks.Api.ComApi.ComApiBridge.ToInwOaPath(Application.ActiveDocument.CurrentSelection.SelectedItems[0]).ArrayData;
			var str = string.Empty;
			foreach (int i in arr) str += i.ToString() + "/";
			MessageBox.Show(str);
		}

		/// <summary>
		/// Unlike CountModelItem, this prunes on IsHidden alone, so a hidden parent hides its whole
		/// subtree from the property output.
		/// </summary>
		private void ExportModelItemProperty(ModelItem item)
		{
			if (item.IsHidden) return;

			_objectCount++;

			SaveItemProperty(item);

			foreach (ModelItem childItem in item.Children)
			{
				ExportModelItemProperty(childItem);
			}
		}


		/// <summary>
		/// Sets the shift only when a section box exists and at least one coordinate of its minimum
		/// corner is 10000 or more in absolute value. For example, a minimum of (25000, 300, 0)
		/// sets the offsets to those values, so geometry near the box lands near the origin;
		/// otherwise the offsets stay 0.
		/// </summary>
		private void CheckSectionBoxBig()
		{
			if (!_enableSection || _sectionBox == null) return;
			if (Math.Abs(_sectionBox.Min.X) < offsetThreshold && Math.Abs(_sectionBox.Min.Y) < offsetThreshold && Math.Abs(_sectionBox.Min.Z) < offsetThreshold) return;
			_needApplyOffset = true;
			_offsetX = _sectionBox.Min.X;
			_offsetY = _sectionBox.Min.Y;
			_offsetZ = _sectionBox.Min.Z;
		}

		/// <summary>
		/// Writes one object row keyed by _objectCount, then one property row per kept category
		/// property, each holding ids for the category, property name and value strings.
		/// </summary>
		private void SaveItemProperty(ModelItem item)
		{
			try
			{
				if (Property == null) throw new Exception("Property was null");
				// An empty name keeps the previous _lastName, so unnamed items reuse the most
				// recent name rather than storing an empty string.
				if (item.DisplayName.Length != 0)
				{
					_lastName = item.DisplayName;
				}

				if (storeStringInMemory)
				{
					var nameId = Property.InsertStringMemory(_lastName);
					Property.InsertObject((long)_objectCount, nameId);
				}
				else
				{
					Property.InsertObject((long)_objectCount, 0);
				}


				foreach (PropertyCategory propertyCategory in item.PropertyCategories)
				{
					if (_blackList.Contains(propertyCategory.DisplayName))
						continue;
					// The pattern has no anchor, so any category whose name contains "DWF"
					// anywhere is skipped, not only names that start with it.
					if (Regex.Match(propertyCategory.DisplayName, @"DWF(.*)").Success) continue;

					// The category id is fetched once per category and shared by all its
					// properties.
					var categoryId = storeStringInMemory ? Property.InsertStringMemory(propertyCategory.DisplayName) : Property.InsertString(propertyCategory.DisplayName);

					foreach (DataProperty propertyItem in propertyCategory.Properties)
					{
						var index = GetPropertyValue(propertyItem);
						long pid;
						long pvid;
						if (storeStringInMemory)
						{
							pid = Property.InsertStringMemory(propertyItem.DisplayName);
							pvid = Property.InsertStringMemory(index);
						}
						else
						{
							pid = Property.InsertString(propertyItem.DisplayName);
							pvid = Property.InsertString(index);
						}
						Property.InsertProperty((long)_objectCount, categoryId, pid, pvid);
					}
				}
			}
			catch (Exception e)
			{
				LogHelper.Log.Error("SaveItemProperty error :", e);
				throw;
			}
		}

		/// <summary>
		/// Turns a property value into text. Lengths, areas and volumes are formatted with the
		/// saved display units; any data type not listed returns an empty string.
		/// </summary>
		private string GetPropertyValue(DataProperty property)
		{
			var propvalue = string.Empty;

			switch (property.Value.DataType)
			{
				case VariantDataType.Boolean:
					propvalue = property.Value.ToBoolean().ToString();
					break;
				case VariantDataType.DateTime:
                    propvalue = property.Value.ToDateTime().ToString();
					break;
				case VariantDataType.DisplayString:
                    propvalue = property.Value.ToDisplayString();
					break;
				case VariantDataType.Double:
                    propvalue = property.Value.ToDouble().ToString();
					break;
				case VariantDataType.DoubleAngle:
                    propvalue = property.Value.ToDoubleAngle().ToString();
					break;
				case VariantDataType.DoubleArea:
                    propvalue = FormatDoubleArea(property.Value.ToDoubleArea());
					break;
				case VariantDataType.DoubleLength:
                    propvalue = FormatDoubleValue(property.Value.ToDoubleLength());
					break;
				case VariantDataType.DoubleVolume:
                    propvalue = FormatDoubleVolume(property.Value.ToDoubleVolume());
					break;
				case VariantDataType.IdentifierString:
                    propvalue = property.Value.ToIdentifierString();
					break;
				case VariantDataType.Int32:
                    propvalue = property.Value.ToInt32().ToString();
					break;
				case VariantDataType.NamedConstant:
					propvalue = property.Value.ToNamedConstant().ToString();
					break;
				case VariantDataType.None:
					propvalue = property.Value.ToString();
					break;
				case VariantDataType.Point3D:
					propvalue = property.Value.ToString();
					break;
			}

			return propvalue;
		}


		/// <summary>
		/// Converts a length to the saved display unit and formats it with _decimalPlace. Compound
		/// feet-and-inch styles hand the raw value to UnitConverter with _fraction, except
		/// FeetInches, which uses _decimalPlace. Unknown units print the raw value with the
		/// document's unit abbreviation.
		/// </summary>
		private string FormatDoubleValue(double value)
		{
			switch (_displayUnit)
			{
				case Helpers.DisplayUnit.Kilometers:
					return UnitConverter.CommonDoulbeStringFormating(UnitConverter.UnitConvert(value, Units.Kilometers, Application.ActiveDocument.Units), Units.Kilometers, _decimalPlace);
				case Helpers.DisplayUnit.Meters:
					return UnitConverter.CommonDoulbeStringFormating(UnitConverter.UnitConvert(value, Units.Meters, Application.ActiveDocument.Units), Units.Meters, _decimalPlace);
				case Helpers.DisplayUnit.Centimeters:
					return UnitConverter.CommonDoulbeStringFormating(UnitConverter.UnitConvert(value, Units.Centimeters, Application.ActiveDocument.Units), Units.Centimeters, _decimalPlace);
				case Helpers.DisplayUnit.Milimeters:
					return UnitConverter.CommonDoulbeStringFormating(UnitConverter.UnitConvert(value, Units.Millimeters, Application.ActiveDocument.Units), Units.Millimeters, _decimalPlace);
				case Helpers.DisplayUnit.Miles:
					return UnitConverter.CommonDoulbeStringFormating(UnitConverter.UnitConvert(value, Units.Miles, Application.ActiveDocument.Units), Units.Miles, _decimalPlace);
				case Helpers.DisplayUnit.Micrometers:
					return UnitConverter.CommonDoulbeStringFormating(UnitConverter.UnitConvert(value, Units.Micrometers, Application.ActiveDocument.Units), Units.Micrometers, _decimalPlace);
				case Helpers.DisplayUnit.Yards:
					return UnitConverter.CommonDoulbeStringFormating(UnitConverter.UnitConvert(value, Units.Yards, Application.ActiveDocument.Units), Units.Yards, _decimalPlace);
				case Helpers.DisplayUnit.Feet:
					return UnitConverter.CommonDoulbeStringFormating(UnitConverter.UnitConvert(value, Units.Feet, Application.ActiveDocument.Units), Units.Feet, _decimalPlace);
				case Helpers.DisplayUnit.Inches:
					return UnitConverter.CommonDoulbeStringFormating(UnitConverter.UnitConvert(value, Units.Inches, Application.ActiveDocument.Units), Units.Inches, _decimalPlace);
				case Helpers.DisplayUnit.Mils:
					return UnitConverter.CommonDoulbeStringFormating(UnitConverter.UnitConvert(value, Units.Mils, Application.ActiveDocument.Units), Units.Mils, _decimalPlace);
				case Helpers.DisplayUnit.MicroInches:
					return UnitConverter.CommonDoulbeStringFormating(UnitConverter.UnitConvert(value, Units.Microinches, Application.ActiveDocument.Units), Units.Microinches, _decimalPlace);
				case Helpers.DisplayUnit.MilesYardsFeetInchesFraction:
					return UnitConverter.MileYardFeetInchFormating(value, _fraction);
				case Helpers.DisplayUnit.YardsFeetInchesFraction:
					return UnitConverter.YardsFeetInchFormating(value, _fraction);
				case Helpers.DisplayUnit.FeetInchesFraction:
					return UnitConverter.FeetInchFractionFormation(value, _fraction);
				case Helpers.DisplayUnit.InchesFractions:
					return UnitConverter.InchesFraction(value, _fraction);
				case Helpers.DisplayUnit.FeetInches:
					return UnitConverter.FeetInchFormating(value, _decimalPlace);
				default:
					return $"{value} {UnitConverter.UnitAbbreviation(Application.ActiveDocument.Units)}";
			}
		}

        /// <summary>
        /// Unlike the length formatter, compound display units fall back to their largest plain
        /// unit, so FeetInchesFraction formats areas in feet and MilesYardsFeetInchesFraction in
        /// miles. The conversion is called with 2 as its extra argument.
        /// </summary>
        private string FormatDoubleArea(double value)
        {
            switch (_displayUnit)
            {
                case Helpers.DisplayUnit.Kilometers:
                    return UnitConverter.DoubleAreaFormating(UnitConverter.UnitConvert(value, Units.Kilometers, Application.ActiveDocument.Units, 2), Units.Kilometers);
                case Helpers.DisplayUnit.Meters:
                    return UnitConverter.DoubleAreaFormating(UnitConverter.UnitConvert(value, Units.Meters, Application.ActiveDocument.Units, 2), Units.Meters);
                case Helpers.DisplayUnit.Centimeters:
                    return UnitConverter.DoubleAreaFormating(UnitConverter.UnitConvert(value, Units.Centimeters, Application.ActiveDocument.Units, 2), Units.Centimeters);
                case Helpers.DisplayUnit.Milimeters:
                    return UnitConverter.DoubleAreaFormating(UnitConverter.UnitConvert(value, Units.Millimeters, Application.ActiveDocument.Units, 2), Units.Millimeters);
                case Helpers.DisplayUnit.Miles:
                case Helpers.DisplayUnit.MilesYardsFeetInchesFraction:
                    return UnitConverter.DoubleAreaFormating(UnitConverter.UnitConvert(value, Units.Miles, Application.ActiveDocument.Units, 2), Units.Miles);
                case Helpers.DisplayUnit.Micrometers:
                    return UnitConverter.DoubleAreaFormating(UnitConverter.UnitConvert(value, Units.Micrometers, Application.ActiveDocument.Units, 2), Units.Micrometers);
                case Helpers.DisplayUnit.Yards:
                case Helpers.DisplayUnit.YardsFeetInchesFraction:
                    return UnitConverter.DoubleAreaFormating(UnitConverter.UnitConvert(value, Units.Yards, Application.ActiveDocument.Units, 2), Units.Yards);
                case Helpers.DisplayUnit.Feet:
                case Helpers.DisplayUnit.FeetInches:
                case Helpers.DisplayUnit.FeetInchesFraction:
                    return UnitConverter.DoubleAreaFormating(UnitConverter.UnitConvert(value, Units.Feet, Application.ActiveDocument.Units, 2), Units.Feet);
                case Helpers.DisplayUnit.Inches:
                case Helpers.DisplayUnit.InchesFractions:
                    return UnitConverter.DoubleAreaFormating(UnitConverter.UnitConvert(value, Units.Inches, Application.ActiveDocument.Units, 2), Units.Inches);
                case Helpers.DisplayUnit.Mils:
                    return UnitConverter.DoubleAreaFormating(UnitConverter.UnitConvert(value, Units.Mils, Application.ActiveDocument.Units, 2), Units.Mils);
                case Helpers.DisplayUnit.MicroInches:
                    return UnitConverter.DoubleAreaFormating(UnitConverter.UnitConvert(value, Units.Microinches, Application.ActiveDocument.Units, 2), Units.Microinches);
                default:
                    return $"{value} {UnitConverter.UnitAbbreviation(Application.ActiveDocument.Units)}";
            }
        }


        /// <summary>
        /// Mirrors FormatDoubleArea, including the compound-unit fallbacks, but passes 3 to the
        /// conversion and formats through DoubleVolumnFormating.
        /// </summary>
        private string FormatDoubleVolume(double value)
        {
            switch (_displayUnit)
            {
                case Helpers.DisplayUnit.Kilometers:
                    return UnitConverter.DoubleVolumnFormating(UnitConverter.UnitConvert(value, Units.Kilometers, Application.ActiveDocument.Units, 3), Units.Kilometers);
                case Helpers.DisplayUnit.Meters:
                    return UnitConverter.DoubleVolumnFormating(UnitConverter.UnitConvert(value, Units.Meters, Application.ActiveDocument.Units, 3), Units.Meters);
                case Helpers.DisplayUnit.Centimeters:
                    return UnitConverter.DoubleVolumnFormating(UnitConverter.UnitConvert(value, Units.Centimeters, Application.ActiveDocument.Units, 3), Units.Centimeters);
                case Helpers.DisplayUnit.Milimeters:
                    return UnitConverter.DoubleVolumnFormating(UnitConverter.UnitConvert(value, Units.Millimeters, Application.ActiveDocument.Units, 3), Units.Millimeters);
                case Helpers.DisplayUnit.Miles:
                case Helpers.DisplayUnit.MilesYardsFeetInchesFraction:
                    return UnitConverter.DoubleVolumnFormating(UnitConverter.UnitConvert(value, Units.Miles, Application.ActiveDocument.Units, 3), Units.Miles);
                case Helpers.DisplayUnit.Micrometers:
                    return UnitConverter.DoubleVolumnFormating(UnitConverter.UnitConvert(value, Units.Micrometers, Application.ActiveDocument.Units, 3), Units.Micrometers);
                case Helpers.DisplayUnit.Yards:
                case Helpers.DisplayUnit.YardsFeetInchesFraction:
                    return UnitConverter.DoubleVolumnFormating(UnitConverter.UnitConvert(value, Units.Yards, Application.ActiveDocument.Units, 3), Units.Yards);
                case Helpers.DisplayUnit.Feet:
                case Helpers.DisplayUnit.FeetInches:
                case Helpers.DisplayUnit.FeetInchesFraction:
                    return UnitConverter.DoubleVolumnFormating(UnitConverter.UnitConvert(value, Units.Feet, Application.ActiveDocument.Units, 3), Units.Feet);
                case Helpers.DisplayUnit.Inches:
                case Helpers.DisplayUnit.InchesFractions:
                    return UnitConverter.DoubleVolumnFormating(UnitConverter.UnitConvert(value, Units.Inches, Application.ActiveDocument.Units, 3), Units.Inches);
                case Helpers.DisplayUnit.Mils:
                    return UnitConverter.DoubleVolumnFormating(UnitConverter.UnitConvert(value, Units.Mils, Application.ActiveDocument.Units, 3), Units.Mils);
                case Helpers.DisplayUnit.MicroInches:
                    return UnitConverter.DoubleVolumnFormating(UnitConverter.UnitConvert(value, Units.Microinches, Application.ActiveDocument.Units, 3), Units.Microinches);
                default:
                    return $"{value} {UnitConverter.UnitAbbreviation(Application.ActiveDocument.Units)}";
            }
        }

        #region Base on Geo Selection

        /// <summary>
        /// Full export. The steps run in a fixed order: count items for progress, derive the
        /// offset, emit the node tree with its properties, then write the string table, the model
        /// offset and the file, and finally close the store.
        /// </summary>
        public void Start(CancellationToken token)
		{
			try
			{
				BlackListInit();
				_callbackListener = new CallbackListener();
				_meshIndex = new List<MeshIdx>();
				_cancellationToken = token;
				var activeDocument = Application.ActiveDocument;
				activeDocument.Models.RootItems.CopyTo(_modelItemList);

				foreach (var item in _modelItemList)
				{
					CountModelItem(item);
				}

				LogHelper.Log.Verbose(string.Format("Total object count complete. Total object: {0}", _totalCount));
				// Must run before any ExportModelItemF call, because MatrixTransform reads
				// _needApplyOffset and the offsets.
				CheckSectionBoxBig();

				// Several roots get a wrapping node. Child slots are declared for all qualifying
				// roots first, then each root is exported in the same order, so declared and
				// emitted children line up.
				if (_modelItemList.Count > 1)
				{
					UnmanagedPmfMethods._StartNode();
					foreach (var item in _modelItemList)
					{
						AddChildNodeF(item);
					}

					foreach (var item in _modelItemList)
					{
						if (_cancellationToken.IsCancellationRequested)
						{
							break;
						}

						ExportModelItemF(item);
					}

					UnmanagedPmfMethods._EndNode();
				}
				else
				{
					ExportModelItemF(_modelItemList[0]);
				}

				// On cancellation, both the unmanaged builder and the SQL store are reset, and
				// nothing is serialized.
				if (_cancellationToken.IsCancellationRequested)
				{
					UnmanagedPmfMethods.ReSet();
					Property?.ReSetSql();
					return;
				}

				ReportProgress();

				LogHelper.Log.Verbose("PublishBim Reading Geometry Complete, Start to SerializeToFile:");

				if (_exportProperty && storeStringInMemory)
				{
					Property.InsertStringTable();
				}

				// Passes the offset subtracted in MatrixTransform, scaled to feet, so the file can
				// record the shift. When no shift applies, the values are all zero.
				UnmanagedPmfMethods._SetModelOffSet((float)_offsetX * _unitScale, (float)_offsetY * _unitScale, (float)_offsetZ * _unitScale);
				UnmanagedPmfMethods._SerizeToFile(_filePath);
				if (_exportProperty)
					Property?.Close();

				ReportProgress();
				LogHelper.Log.Verbose("PublishBim SerializeToFile Complete, Preparing Zipping and Uploading:");
			}
			catch (Exception e)
			{
				Property?.Close();
				throw e;
			}
		}

		/// <summary>
		/// Publishes a fraction of progress. For example, 500 items done out of 1000 gives 500 /
		/// 1041 ≈ 0.48.
		/// </summary>
		private void ReportProgress()
		{
			var total = _objectCount / (_totalCount * 1.041);
			PubSub.Instance.Publish(Notification.PublishProgress, total);
		}

		/// <summary>
		/// Exports one item and its subtree. An item with triangle geometry becomes a Node holding
		/// geometry children from GetGeoMeshNode. An item with geometry but no triangles emits
		/// nothing, although its properties are still saved. An item without geometry becomes a
		/// group node whose children are declared, then exported.
		/// </summary>
		private void ExportModelItemF(ModelItem item)
		{
			if (!IsNeedToProcess(item)) return;
			_objectCount++;

			ReportProgress();

			if (_exportProperty)
			{
				SaveItemProperty(item);
			}

			// The filters here must match AddChildNodeF, so the number of nodes the parent
			// declared equals the number of nodes actually started.
			if (item.HasGeometry)
			{
				if (item.HasGeometry && item.Geometry.PrimitiveTypes.HasFlag(PrimitiveTypes.Triangles))
				{
					UnmanagedPmfMethods._StartNodeWithId(_objectCount);
					UnmanagedPmfMethods._SetNodeType((ushort)PMFNodeType.Node);
					var color = new[]
					{
						(float)(item.Geometry.ActiveColor.R),
						(float)(item.Geometry.ActiveColor.G),
						(float)(item.Geometry.ActiveColor.B),
						(float)(1 - item.Geometry.ActiveTransparency)
					};
					GetGeoMeshNode(item, color, _objectCount);
					UnmanagedPmfMethods._EndNode();
				}
			}
			else
			{
				UnmanagedPmfMethods._StartNodeWithId(_objectCount);
				UnmanagedPmfMethods._SetNodeType((ushort)GetNodeType(item));
				// Counts only the children AddChildNodeF would declare: kept children without
				// geometry, or with triangle geometry.
				var childrenCount = 0;
				foreach (var childItem in item.Children)
				{
					if (!IsNeedToProcess(childItem)) continue;
					if (childItem.HasGeometry)
					{
						if (childItem.Geometry.PrimitiveTypes.HasFlag(PrimitiveTypes.Triangles))
						{
							childrenCount++;
						}
					}
					else
					{
						childrenCount++;
					}
				}

				if (childrenCount < _childrenCountThreshold)
				{
					foreach (var childItem in item.Children)
					{
						AddChildNodeF(childItem);
					}

					foreach (var childItem in item.Children)
					{
						if (_cancellationToken.IsCancellationRequested)
						{
							break;
						}

						ExportModelItemF(childItem);
					}
				}
				else
				{
					// childrenArr uses the same filter as the count, so its length equals
					// childrenCount. For example, 150000 children give count 2 and nsCount 3, with
					// groups of 65535, 65535 and 18930 children.
					var childrenArr = item.Children.Where(c => IsNeedToProcess(c) && (!c.HasGeometry || c.Geometry.PrimitiveTypes.HasFlag(PrimitiveTypes.Triangles))).ToArray();
					var count = childrenCount / _childrenCountThreshold;
					var nsCount = childrenCount % _childrenCountThreshold != 0 ? count + 1 : count;

					for (var i = 0; i < nsCount; i++)
					{
						// Declares one child slot per intermediate group before any group is
						// started.
						UnmanagedPmfMethods._AddChildNode(false);
					}

					for (var i = 0; i < nsCount; i++)
					{
						// Each intermediate group takes its own id and gets an object row named
						// after the parent plus "-i", for example "Level 1-0" and "Level 1-1".
						_objectCount++;
						if (_exportProperty)
						{
							try
							{
								if (Property == null) throw new Exception("Property was null");
								string displayName;
								if (item.DisplayName.Length != 0)
								{
									displayName = item.DisplayName;
								}
								else
								{
									displayName = _lastName;
								}


								if (storeStringInMemory)
								{
									var nameId = Property.InsertStringMemory(displayName + "-" + i);
									Property.InsertObject((long)_objectCount, nameId);
								}
								else
								{
									Property.InsertObject((long)_objectCount, 0);
								}
							}
							catch (Exception e)
							{
								LogHelper.Log.Error("ExportModelItemF error :", e);
								throw;
							}

						}

						UnmanagedPmfMethods._StartNodeWithId(_objectCount);
						UnmanagedPmfMethods._SetNodeType((ushort)GetNodeType(item));
						// Every group holds the threshold count except the last, which takes the
						// remainder when there is one.
						var count2 = i == nsCount - 1 && childrenCount % _childrenCountThreshold != 0 ? childrenCount % _childrenCountThreshold : _childrenCountThreshold;
						for (var j = 0; j < count2; j++)
						{
							AddChildNodeF(childrenArr[j + i * _childrenCountThreshold]);
						}

						for (var j = 0; j < count2; j++)
						{
							ExportModelItemF(childrenArr[j + i * _childrenCountThreshold]);
						}

						UnmanagedPmfMethods._EndNode();
					}
				}

				UnmanagedPmfMethods._EndNode();
			}
		}

		/// <summary>
		/// Declares a child slot for an item that ExportModelItemF will emit as a node, using the
		/// same filter so the counts agree.
		/// </summary>
		private void AddChildNodeF(ModelItem item)
		{
			if (!IsNeedToProcess(item)) return;

			if (item.HasGeometry)
			{
				if (item.Geometry.PrimitiveTypes.HasFlag(PrimitiveTypes.Triangles))
				{
					UnmanagedPmfMethods._AddChildNode(false);
				}
			}
			else
			{
				UnmanagedPmfMethods._AddChildNode(false);
			}
		}

		/*Geometry*/

		private void GetGeoMeshNode(ModelItem item, float[] color, UInt64 nodeId)
		{
			// `start` is the cumulative vertex count after the last fragment that was kept. It is
			// used to skip fragments that add no vertices.
			var start = 0;
			float[] lastMatrix = null;
			// Uses only fragments whose path equals the item's own path, so geometry that belongs
			// to a descendant item is not written twice.
			foreach (InwOaFragment3 fragment in ComApiBridge.ToInwOaPath(item).Fragments())
			{
				var same = true;
				var a1 = (Array)fragment.path.ArrayData;
				var a2 = (Array)ComApiBridge.ToInwOaPath(item).ArrayData;

				if (a1.GetLowerBound(0) == a2.GetLowerBound(0) || a1.GetUpperBound(0) == a2.GetUpperBound(0))
				{
					if (a1.GetLength(0) != a2.GetLength(0))
					{
						same = false;
					}
					else
					{
						for (var i = a1.GetLowerBound(0); i <= a1.GetUpperBound(0); i++)
						{
							var v1 = (int)a1.GetValue(i);
							var v2 = (int)a2.GetValue(i);
							if (v1 != v2)
							{
								same = false;
								break;
							}
						}
					}
				}

				if (!same) continue;
				fragment.GenerateSimplePrimitives(nwEVertexProperty.eNORMAL, _callbackListener);
				// GetVerticeCount is cumulative across fragments, so each MeshIdx.start actually
				// marks the end of its fragment's vertex range, and the next range begins at the
				// previous entry's value.
				var index = _callbackListener.GetVerticeCount();
				if (index <= start) continue;
				var transform = (Array)((InwLTransform3f3)fragment.GetLocalToWorldMatrix()).Matrix;
				var m = new MeshIdx
				{
					start = index
				};
				MatrixTransform(transform, m);
				// A geometry child slot is declared only when the matrix differs from the previous
				// fragment's. The second loop starts a new geometry node on exactly those entries,
				// so declarations and nodes match.
				if (lastMatrix == null)
				{
					lastMatrix = m.matrix;
					UnmanagedPmfMethods._AddChildNode(true);
				}
				else
				{
					if (lastMatrix.SequenceEqual(m.matrix))
					{
						m.sameMatrix = true;
					}
					else
					{
						lastMatrix = m.matrix;
						UnmanagedPmfMethods._AddChildNode(true);
					}
				}

				_meshIndex.Add(m);
				start = index;
			}

			// Emits geometry nodes: consecutive fragments that share a matrix go into one node,
			// and each fragment's vertex range becomes its own mesh.
			for (var i = 0; i < _meshIndex.Count; i++)
			{
				/*start node*/
				if (i == 0)
				{
					UnmanagedPmfMethods._StartNodeWithId(nodeId);
					UnmanagedPmfMethods._SetNodeType((ushort)PMFNodeType.Geometry);
					UnmanagedPmfMethods._SetNodeMatrix(_meshIndex[i].matrix);
				}
				else if (!_meshIndex[i].sameMatrix)
				{
					UnmanagedPmfMethods._EndNode();

					UnmanagedPmfMethods._StartNodeWithId(nodeId);
					UnmanagedPmfMethods._SetNodeType((ushort)PMFNodeType.Geometry);
					UnmanagedPmfMethods._SetNodeMatrix(_meshIndex[i].matrix);
				}

				_callbackListener.CreateFaceNew(i == 0 ? 0 : _meshIndex[i - 1].start, _meshIndex[i].start);
				var faceCount = _callbackListener.GetFaceCount();
				var subVerticeCount = _callbackListener.GetSubVerticeCount();

				// Within both limits, the fragment is written as one mesh; otherwise it is cut
				// into pieces of at most 21600 face entries.
				if (faceCount <= 65535 && subVerticeCount <= 65535)
				{
					UnmanagedPmfMethods._StartMesh();
					UnmanagedPmfMethods._SetMeshColor(color);
					_callbackListener.SaveToFile();
					UnmanagedPmfMethods._SetMeshShouldUseClockwise();
					UnmanagedPmfMethods._SetDrawTypeTriangle();
					UnmanagedPmfMethods._EndMesh();
				}
				else
				{
					// For example, faceCount 50000 gives ceil(50000 / 3 / 7200) = 3 pieces, of
					// 21600, 21600 and 6800 entries, starting at offsets 0, 21600 and 43200.
					var splitCount = (int)Math.Ceiling(faceCount / 3d / 7200d);

					for (var j = 0; j < splitCount; j++)
					{
						var fc = faceCount - 7200 * j * 3 >= 21600 ? 21600 : faceCount - 7200 * j * 3;

						UnmanagedPmfMethods._StartMesh();
						UnmanagedPmfMethods._SetMeshColor(color);
						_callbackListener.SaveToFileOnFaceLess(j * 7200 * 3, fc);
						UnmanagedPmfMethods._SetMeshShouldUseClockwise();
						UnmanagedPmfMethods._SetDrawTypeTriangle();
						UnmanagedPmfMethods._EndMesh();
					}
					_callbackListener.ClearSplitData();
				}

			}
				
			// Closes the last geometry node opened in the loop. If no fragment was kept, no node
			// was opened and none is closed.
			if (_meshIndex.Count > 0)
				UnmanagedPmfMethods._EndNode();
			// Clearing both the listener and _meshIndex is needed because they are shared across
			// items and their counts are cumulative.
			_callbackListener.ClearListData();
			_meshIndex.Clear();
		}

		/// <summary>
		/// Decides whether an item is exported or counted. Without a section, every item passes,
		/// hidden ones included. With a section, hidden items are rejected, and geometry items must
		/// lie inside or intersect the box. Items without geometry always pass so their children
		/// can be tested one by one.
		/// </summary>
		private bool IsNeedToProcess(ModelItem item)
		{
			if (!_enableSection)
				return true;

			if (item.IsHidden)
				return false;

			if (_sectionBox == null)
			{
				return true;
			}

			if (item.HasGeometry)
			{
				if (_sectionBox.Contains(item.BoundingBox()) || _sectionBox.Intersects(item.BoundingBox()))
				{
					return true;
				}

				return false;
			}

			return true;
		}

		/// <summary>
		/// Copies the 16 values read by GetValue(1) through GetValue(16) into m.matrix in
		/// transposed order, so source positions 13, 14 and 15 land at indices 3, 7 and 11. Those
		/// three have the offset subtracted when a shift applies. Every entry is multiplied by
		/// _unitScale.
		/// </summary>
		private void MatrixTransform(Array matrix, MeshIdx m)
		{
			m.matrix[0] = (float)(double)matrix.GetValue(1) * _unitScale;

			m.matrix[1] = (float)(double)matrix.GetValue(5) * _unitScale;

			m.matrix[2] = (float)(double)matrix.GetValue(9) * _unitScale;

			if (_needApplyOffset)
			{
				m.matrix[3] = (float)((double)matrix.GetValue(13) - _offsetX) * _unitScale;
			}
			else
			{
				m.matrix[3] = (float)(double)matrix.GetValue(13) * _unitScale;
			}

			m.matrix[4] = (float)(double)matrix.GetValue(2) * _unitScale;

			m.matrix[5] = (float)(double)matrix.GetValue(6) * _unitScale;

			m.matrix[6] = (float)(double)matrix.GetValue(10) * _unitScale;

			if (_needApplyOffset)
			{
				m.matrix[7] = (float)((double)matrix.GetValue(14) - _offsetY) * _unitScale;
			}
			else
			{
				m.matrix[7] = (float)(double)matrix.GetValue(14) * _unitScale;
			}

			m.matrix[8] = (float)(double)matrix.GetValue(3) * _unitScale;

			m.matrix[9] = (float)(double)matrix.GetValue(7) * _unitScale;

			m.matrix[10] = (float)(double)matrix.GetValue(11) * _unitScale;

			if (_needApplyOffset)
			{
				m.matrix[11] = (float)((double)matrix.GetValue(15) - _offsetZ) * _unitScale;
			}
			else
			{
				m.matrix[11] = (float)(double)matrix.GetValue(15) * _unitScale;
			}

			m.matrix[12] = (float)(double)matrix.GetValue(4) * _unitScale;

			m.matrix[13] = (float)(double)matrix.GetValue(8) * _unitScale;

			m.matrix[14] = (float)(double)matrix.GetValue(12) * _unitScale;

			m.matrix[15] = (float)(double)matrix.GetValue(16) * _unitScale;
		}

		/// <summary>
		/// Maps a group item to a node type. The checks run in a fixed order and the first match
		/// wins, so an item that is both a collection and a layer becomes Collection. Items that
		/// match none of them become Node.
		/// </summary>
		private PMFNodeType GetNodeType(ModelItem item)
		{
			if (item.ClassName == "LcOaPartition")
			{
				return PMFNodeType.Partition;
			}

			if (item.IsCollection)
			{
				return PMFNodeType.Collection;
			}

			if (item.IsComposite)
			{
				return PMFNodeType.Composite;
			}

			if (item.IsInsert)
			{
				return PMFNodeType.Insert;
			}

			if (item.IsLayer)
			{
				return PMFNodeType.Layer;
			}

			return PMFNodeType.Node;
		}

		#endregion

		/// <summary>
		/// Releases only the property store; the unmanaged builder state is left as it is.
		/// </summary>
		public void Dispose()
		{
			Property?.Dispose();
		}
	}
}
