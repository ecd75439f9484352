/*
 * Caches the active document's saved viewpoints as a flat list of ViewpointItemModel. It also
 * keeps a map from each folder Guid to its children's Guids, and resolves a viewpoint from a
 * comma-separated path of its title and its folder titles. GetSavedViewpoints fills the cache
 * lazily, and the hierarchy lookups read the cache without refreshing it. A separate set of COM
 * calls creates, applies and removes saved views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Interop.ComApi;
using Veldalin.Vdc.Navisworks.Models;

namespace Veldalin.Vdc.Navisworks.Helpers
{
	public static class SavedViewpoints
	{
		private static readonly Dictionary<Guid, List<Guid>> ChildGuids =
			new Dictionary<Guid, List<Guid>>();

		private static readonly List<ViewpointItemModel> Viewpoints = new List<ViewpointItemModel>();

		public static List<ViewpointItemModel> GetSavedViewpoints(bool forceRefresh = false)
		{
			// Rebuilds when forced or when nothing is cached, so a document with no saved
			// viewpoints is rescanned on every call.
			if (forceRefresh || Viewpoints.Count == 0)
			{
				ResetViewpoints();

				foreach (SavedItem item in Application.ActiveDocument.SavedViewpoints.ToSavedItemCollection())
				{
					AddTreeNode(item, ((SavedItem)item.Parent).Guid);
				}
			}

			return Viewpoints;
		}

		public static Dictionary<Guid, List<Guid>> GetChildGuids()
		{
			return ChildGuids;
		}

		public static List<ViewpointItemModel> GetSavedItemsHierarchy(string viewpointHierarchy)
		{
			var nodes = viewpointHierarchy.Split(',');
			var savedViewpoints = new List<ViewpointItemModel>();

			// The first path element must equal the title of a non-folder item whose Id is 0.
			foreach (var item in Viewpoints.Where(item => !item.IsGroup && item.Title == nodes[0]))
			{
				if (item.Id == 0)
				{
					List<ViewpointItemModel> viewpoints = new List<ViewpointItemModel>
					{
						item,
					};

					BuildSavedViewpointFolderHierarchy(item, viewpoints);
					// The path is the item's title followed by its folders from the innermost
					// outward, with folder titles trimmed; e.g. "View A,Level 2,Plans" is View A
					// in Level 2 inside Plans. The first exact match is returned, and an empty
					// list means there was none.
					var folderHierarchy = string.Join(",", viewpoints.Select((vp => vp.IsGroup ? vp.Title.Trim() : vp.Title)).ToArray());

					if (folderHierarchy == viewpointHierarchy)
					{
						savedViewpoints.AddRange(viewpoints);
						break;
					}
				}
			}

			return savedViewpoints;
		}

		public static void BuildSavedViewpointFolderHierarchy(ViewpointItemModel viewpoint, List<ViewpointItemModel> savedViewpoints)
		{
			// Climbs recursively, stopping when a parent is not in the cache or has an empty
			// ParentGuid.
			var parentViewpoint = Viewpoints.FirstOrDefault(vp => vp.Guid == viewpoint.ParentGuid);

			if (parentViewpoint != null)
			{
				savedViewpoints.Add(parentViewpoint);

				if (parentViewpoint.ParentGuid != Guid.Empty)
				{
					BuildSavedViewpointFolderHierarchy(parentViewpoint, savedViewpoints);
				}
			}
		}

		private static void ResetViewpoints()
		{
			Viewpoints.Clear();
			ChildGuids.Clear();
		}

		private static void AddTreeNode(SavedItem item, Guid parentGuid)
		{
			var vItem = new ViewpointItemModel(item, parentGuid);

			Viewpoints.Add(vItem);

			// Relies on the parent's entry being registered before its children are visited, which
			// the depth-first order below provides.
			if (parentGuid != Guid.Empty)
			{
				ChildGuids[parentGuid].Add(vItem.Guid);
			}

			if (item.IsGroup)
			{
				ChildGuids.Add(vItem.Guid, new List<Guid>());

				var group = (GroupItem)item;

				foreach (SavedItem child in group.Children)
				{
					AddTreeNode(child, vItem.Guid);
				}
			}
		}

		public static InwOpView CreateSavedViewViaCOM()
		{
			InwOpState10 vState = ComApiBridge.State;

			var view = (InwOpView)vState.ObjectFactory(nwEObjectType.eObjectType_nwOpView, null, null);
			// Each view gets a unique name from a new Guid and captures the current view state.
			view.name = string.Format("Veldalin {0}", Guid.NewGuid());
			view.ApplyHideAttribs = true;
			view.ApplyMaterialAttribs = true;
			view.anonview = vState.CurrentView;

			vState.SavedViews().Add(view);

			return view;
		}

		public static void SetSavedViewViaCOM(InwOpView view)
		{
			ComApiBridge.State.ApplyView(view);
		}

		public static void DeleteLastSavedViewViaCOM()
		{
			// Removes the last saved view, which is the one CreateSavedViewViaCOM added only if
			// nothing has been appended since.
			ComApiBridge.State.SavedViews().RemoveLast();
		}
	}
}
