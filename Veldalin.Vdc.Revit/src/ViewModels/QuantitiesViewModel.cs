using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using Veldalin.Vdc.Revit.Helpers;
using Veldalin.Vdc.Utilities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO;

namespace Veldalin.Vdc.Revit.ViewModels
{
    internal class QuantitiesViewModel : INotifyPropertyChanged, IViewChange, ISubscriber
    {
        private readonly UIApplication _uiApp;
        private readonly List<string> _quants = new List<string>();
        private readonly StringBuilder quantJSON = new StringBuilder();
        private List<Element> _modelElement = new List<Element>();
        public string BuildingOrZone { get; set; }
        public RelayCommand NextClick { get; }
        public string PathSpinner { get; set; }
        public QuantitiesViewModel(UIApplication uiApp)
        {
            _uiApp = uiApp;
            PathSpinner = Constants.ImagePath.SpinnerSmall;
            NextClick = new RelayCommand(_ => OnNextClick());
        }
        /// <summary>
        /// Method in charge of controling when to complete the conversion to Json format, and the exportation of the same.  
        /// </summary>
        public void OnNextClick()
        {
            ConvertToJSON();
            ExportJSON();
        }
        public void ViewChange(PluginView view)
        {
            if (view == PluginView.Quantities)
            {
                CollectQuantities();
            }
        }
        /// <summary>
        /// Processes the collected quantities and parameters, creating the necesary format for them to be exported as a JSON file. 
        /// </summary>
        public void ConvertToJSON()
        {
            quantJSON.Clear();

            // Start the JSON formatting
            quantJSON.Append("{\"objects\":[");
            // With no entries there is no last one and the list stays empty. The comma between
            // objects is skipped by value, so a later entry with the same text as the last one also
            // loses its comma.
            string lastQuant = _quants.LastOrDefault();

            // Each entry is a " | " separated list of key:value pairs built by CollectQuantities;
            // each pair becomes one member of a JSON object.
            foreach (string quant in _quants)
            {
                quantJSON.Append("{");
                // Text values are escaped by JsonText, so a " | " is only ever a separator.
                var pairs = quant.Split(new[] { " | " }, System.StringSplitOptions.None);

                foreach (var pair in pairs)
                {
                    // The separator comma is skipped by comparing text, not position. With pieces
                    // Name:"A" | ID:"1" | Name:"A", neither Name:"A" piece gets a comma.
                    var lastPair = pairs[pairs.Count() - 1];

                    quantJSON.Append(pair);

                    if (!pair.Equals(lastPair))
                    {
                        quantJSON.Append(",");
                    }
                }

                quantJSON.Append("}");

                if (!quant.Equals(lastQuant))
                {
                    quantJSON.Append(",");
                }
            }

            quantJSON.Append("]}");
        }
        /// <summary>
        /// Is in charged of exporting the JSON file that was created to a specified path direction.
        /// </summary>
        public void ExportJSON()
        {
            string fileName = @"C:\dev\quants.json";

            // File.WriteAllText creates the file or overwrites it; the directory is created first
            // when it does not exist.
            new FileInfo(fileName).Directory.Create();
            File.WriteAllText(fileName, quantJSON.ToString());
        }
        /// <summary>
        /// Collects the required quantity parameters 
        /// </summary>
        public void CollectQuantities()
        {
            // Reads the document active at the time of the call, so the quantities reflect
            // whichever model is open when the Quantities view is shown.
            Document doc = _uiApp.ActiveUIDocument.Document;
            _modelElement.Clear();
            _quants.Clear();

            // Collect elements by defined categories
            List<BuiltInCategory> elemCategory = new List<BuiltInCategory>()
            {
                BuiltInCategory.OST_Casework,
                BuiltInCategory.OST_Ceilings,
                BuiltInCategory.OST_CurtainWallPanels,
                BuiltInCategory.OST_CurtainWallMullions,
                BuiltInCategory.OST_Doors,
                BuiltInCategory.OST_Floors,
                BuiltInCategory.OST_FurnitureSystems,
                BuiltInCategory.OST_GenericModel,
                BuiltInCategory.OST_LightingFixtures,
                BuiltInCategory.OST_Mass,
                BuiltInCategory.OST_Parking,
                BuiltInCategory.OST_Planting,
                BuiltInCategory.OST_PlumbingFixtures,
                BuiltInCategory.OST_Roofs,
                BuiltInCategory.OST_Site,
                BuiltInCategory.OST_SpecialityEquipment,
                BuiltInCategory.OST_Stairs,
                BuiltInCategory.OST_RailingTopRail,
                BuiltInCategory.OST_Topography,
                BuiltInCategory.OST_Walls,
                BuiltInCategory.OST_Windows,
                BuiltInCategory.OST_StairsRailing,
            };

            ElementMulticategoryFilter filter = new ElementMulticategoryFilter(elemCategory);
            // WhereElementIsNotElementType keeps only placed instances, so family and type
            // definitions in these categories are not exported.
            _modelElement = new FilteredElementCollector(doc).WherePasses(filter).WhereElementIsNotElementType().ToList();

            // Collect elements individually
            foreach (Element element in _modelElement)
            {
                StringBuilder info = new StringBuilder();

                info.Append($"\"Name\":{JsonText(element.Name)} | \"ID\":\"{element.Id}\"");
                
                // Elements with no type return an invalid id here, GetElement gives null, and the
                // Family pair is left out for them.
                if (doc.GetElement(element.GetTypeId()) != null)
                {
                    // The as-cast yields null when the type element is not an ElementType, and
                    // reading FamilyName on it then throws.
                    info.Append(" | \"Family\":" + JsonText((doc.GetElement(element.GetTypeId()) as ElementType).FamilyName));
                }
                
                // Category is read without a null check, so this relies on every element passing
                // the category filter having one.
                info.Append(" | \"Category\":" + JsonText(element.Category.Name));

                foreach (Autodesk.Revit.DB.Parameter para in element.Parameters)
                {
                    // Category and Family are already written above. Skipping parameters with
                    // those names keeps duplicate keys out of the object.
                    if (!para.Definition.Name.Equals("Category") && !para.Definition.Name.Equals("Family")) // Parameters to avoid
                    {
                        info.Append(" | " + JsonText(para.Definition.Name));

                        // Adds the value of the parameter according to its storage type
                        switch (para.StorageType)
                        {
                            case StorageType.Double:
                                // AsValueString gives the display-formatted value with units, so
                                // it is written as a string.
                                info.Append(":" + JsonText(para.AsValueString()));
                                break;
                            case StorageType.ElementId:
                                ElementId idVal = para.AsElementId();
                                // Non-negative ids are resolved to the referenced element's name.
                                // Negative ids, such as invalid or built-in ids, are written as
                                // their number in quotes.
                                if (idVal.IntegerValue >= 0)
                                {
                                    info.Append(":" + JsonText(doc.GetElement(idVal).Name));
                                }
                                else
                                {
                                    info.Append($":\"{idVal.IntegerValue}\"");
                                }
                                break;
                            case StorageType.Integer:
                                // Yes/No parameters are stored as integers. Here 0 becomes "False"
                                // and any other value becomes "True".
                                if (SpecTypeId.Boolean.YesNo == para.Definition.GetDataType())
                                {
                                    if (para.AsInteger() == 0)
                                    {
                                        info.Append(":\"False\"");
                                    }
                                    else
                                    {
                                        info.Append(":\"True\"");
                                    }
                                    break;
                                }
                                else
                                {
                                    info.Append($":{para.AsInteger()}");
                                    break;
                                }
                            case StorageType.String:
                                // A null string yields "".
                                info.Append(":" + JsonText(para.AsString()));
                                break;
                            case StorageType.None:
                            default:
                                info.Append(":\"Unexposed parameter\"");
                                break;
                        }
                    }
                }

                // The information is added in StingBuilder to the _quants List.
                _quants.Add(info.ToString());
            }
        }
        /// <summary>
        /// The text as a quoted JSON string, "" for null. Its "|" is escaped too, so that
        /// ConvertToJSON's split on " | " leaves the value whole.
        /// </summary>
        private static string JsonText(string text) => JsonConvert.ToString(text ?? string.Empty).Replace("|", "\\u007c");

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
