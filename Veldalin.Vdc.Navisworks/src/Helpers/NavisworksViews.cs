/*
 * Connects the active Navisworks document to the app's view data. It renders snapshots with
 * redlines and a grid label, fits the camera to a top-down orthographic box, reads and writes
 * section clip planes as JSON, and applies stored camera, section and redline data to the view.
 * Section data passes through SectionsConverter.ConvertUnits, which rescales it between the stored
 * unit and the document's units, with feet as the fallback. Every member reads
 * Application.ActiveDocument, so a document must be open when any of them is called.
 * GetDebounceTimer derives a timer interval from the open file's size on disk.
 */
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Models;
using Newtonsoft.Json;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Threading;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Point = System.Drawing.Point;
using Graphics = System.Drawing.Graphics;

namespace Veldalin.Vdc.Navisworks.Helpers
{
	public static class NavisworksViews
	{
		public static void TakeSnapshot(string pathSnapshot)
		{
			LogHelper.Log.Verbose($"Saving snapshot to {pathSnapshot}");

			// The thumbnail is 1092 by 600 pixels, and offsetX and offsetY below are half of
			// those, so redline coordinates are placed relative to the image centre.
			var image = Application.ActiveDocument.ActiveView.GenerateThumbnail(546*2, 300*2);
			var viewpoint = Application.ActiveDocument.ActiveView.CreateViewpointCopy();
			var redlines = JsonConvert.DeserializeObject<RedlineCollection>(Application.ActiveDocument.ActiveView.GetRedlines());

			// htan is the half-height of the view: half the height field for orthographic views,
			// otherwise the tangent of half the field angle.
			var htan = viewpoint.Projection == ViewpointProjection.Orthographic ? viewpoint.HeightField / 2 : Math.Tan(viewpoint.HeightField / 2);

			// scale maps view-plane units to pixels so that y = htan lands on the top row: 300 -
			// htan * (300 / htan) = 0. Redline y values are subtracted because image rows grow
			// downward.
			var scale = 300 / htan;
			var offsetX = 546;
			var offsetY = 300;

			using (var graphics = Graphics.FromImage(image))
			{
				foreach (var redline in redlines.Values)
				{
					// Redline colour channels are fractions from 0 to 1, scaled and truncated to
					// 0..255 with full opacity; e.g. 0.5 becomes 127.
					SolidBrush brush = new SolidBrush(Color.FromArgb(255, (int)(redline.Color[0] * 255),
								(int)(redline.Color[1] * 255),
							(int)(redline.Color[2] * 255)));


					switch (redline.Type)
					{
						case RedlineType.RedlineText:
							// Text is drawn in 9-point Roboto with its top edge 14 pixels above
							// the mapped origin.
							graphics.DrawString(redline.Text, new Font("Roboto", 9, System.Drawing.FontStyle.Regular), brush, (int)(offsetX + (redline.Origin[0] * scale)), (int)(offsetY - (redline.Origin[1] * scale) - 14));
							break;
						case RedlineType.RedlineLine:
						case RedlineType.RedlineArrow:
							var pen = new System.Drawing.Pen(brush, (float)redline.Thickness);
							// Arrows share the line drawing, but use a pen whose end cap draws an
							// arrowhead at End.
							if (redline.Type == RedlineType.RedlineArrow)
							{
								pen = new System.Drawing.Pen(brush, (float)redline.Thickness)
								{
									EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor
								};
							}
							graphics.DrawLine(pen, (int)(offsetX + (redline.Start[0] * scale)), (int)(offsetY - (redline.Start[1] * scale)), (int)(offsetX + (redline.End[0] * scale)), (int)(offsetY - (redline.End[1] * scale)));
							break;
						case RedlineType.RedlineEllipse:
							// The bounding rectangle takes the smaller x and the larger y as its
							// top-left corner, so the ellipse is the same whichever corner is
							// stored as MinPoint.
							graphics.DrawEllipse(new System.Drawing.Pen(brush, (float)redline.Thickness), (int)(offsetX + Math.Min(redline.MinPoint[0], redline.MaxPoint[0]) * scale), (int)(offsetY - Math.Max(redline.MinPoint[1], redline.MaxPoint[1]) * scale), (int)(Math.Abs(redline.MaxPoint[0] - redline.MinPoint[0]) * scale), (int)(Math.Abs(redline.MaxPoint[1] - redline.MinPoint[1]) * scale));
							break;
						default:
							break;
					}
				}

				// The grid label appears only when the document has an active grid system and it
				// returns an intersection closest to the camera position.
				var grids = Application.ActiveDocument.Grids.ActiveSystem;
				if(grids != null )
				{
					var grid = grids.ClosestIntersection(viewpoint.Position);
					if (grid != null)
					{
						// Only the text before the first colon is kept, e.g. "A-3 : Level 1" gives
						// "A-3".
						var gridNameFull = grid.DisplayName.Split(':').First().Trim();
						var to_print = "Grid Lines: " + gridNameFull;
						Font simpleFont = new Font("Roboto", 6f);
						SizeF stringSize = graphics.MeasureString(to_print, simpleFont);
						// A translucent dark box ends 8 pixels from the left and bottom edges, and
						// its text sits 8 pixels in from the box's left and 6 pixels below its
						// top.
						graphics.FillRectangle(new SolidBrush(System.Drawing.Color.FromArgb(178, 40, 40, 40)), 8, image.Height - (stringSize.Height + 16), stringSize.Width + 8, stringSize.Height + 8);
						graphics.DrawString(to_print, simpleFont, new SolidBrush(System.Drawing.Color.White), 16, image.Height - (stringSize.Height + 10));
					}
				}

			}

			// A save failure is logged with the path and rethrown to the caller.
			try
			{
				image.Save(pathSnapshot);
			}
			catch (Exception ex)
			{
				LogHelper.Log.Error($"Error Saving snapshot to {pathSnapshot}", ex);
				throw;
			}
		}

		/// <summary>
		/// Works on a copy of the current viewpoint and zooms to the box after each change: once
		/// first, again after switching to orthographic, and again after resetting the rotation.
		/// Only the final CopyFrom updates the document.
		/// </summary>
		public static void AdjustViewToOrthoTop(Point3D min, Point3D max)
		{
			var boxSelection = new BoundingBox3D(min, max);
			var currentViewpoint = Application.ActiveDocument.CurrentViewpoint.CreateCopy();
			currentViewpoint.ZoomBox(boxSelection);
			currentViewpoint.Projection = ViewpointProjection.Orthographic;
			currentViewpoint.ZoomBox(boxSelection);

			currentViewpoint.Rotation = new Rotation3D(0, 0, 0, -1);
			currentViewpoint.ZoomBox(boxSelection);

			// Keeps the zoomed Z and sets x and y to the box centre divided by 1.2.
			var position = new Point3D(boxSelection.Center.X / 1.2, boxSelection.Center.Y / 1.2, currentViewpoint.Position.Z);
			currentViewpoint.Position = position;

			Application.ActiveDocument.CurrentViewpoint.CopyFrom(currentViewpoint);
		}

		public static ClipPlaneSet GetClipPlanes()
		{
			// The set is tagged with the document's unit abbreviation so later conversions know
			// the source unit.
			var clipPlanes = JsonConvert.DeserializeObject<ClipPlaneSet>(Application.ActiveDocument.ActiveView.GetClippingPlanes());
			clipPlanes.Unit = UnitConverter.UnitAbbreviation(Application.ActiveDocument.Units);
			return clipPlanes;
		}

		public static string GetClipPlanesJson(bool convertToFeet = false)
		{
			var clipPlanes = GetClipPlanes();
			// Converts only when asked, when the document is not already in feet, and when planes
			// exist and are enabled; otherwise the JSON stays in document units.
			if (convertToFeet && Application.ActiveDocument.Units != Units.Feet && clipPlanes != null && clipPlanes.Enabled)
			{
				clipPlanes = SectionsConverter.ConvertUnits(clipPlanes, Application.ActiveDocument.Units, Units.Feet);
			}

			return JsonConvert.SerializeObject(clipPlanes, Newtonsoft.Json.Formatting.None,
				Utilities.Helpers.JsonSerializerHelper.DefaultSerializerSettings);
		}

		public static string GetSectionsDataFromRevision(BimModelRevision bimModelRevision)
		{
			if (bimModelRevision == null)
			{
				return string.Empty;
			}

			// A section box counts as present only if neither boundary is exactly (0, 0, 0), so a
			// box with one corner at the origin is treated as disabled.
			var isSectionBoxEnabled = IsSectionBoxEnabled(bimModelRevision.MinBoundary, bimModelRevision.MaxBoundary);

			var clipPlanes = new ClipPlaneSet
			{
				Enabled = isSectionBoxEnabled,
				Type = "ClipPlaneSet",
				Version = 1
			};

			if (isSectionBoxEnabled)
			{
				var orientedBox = new OrientedBox3D
				{
					Box = new double[2][],
					Rotation = new double[3],
					Type = "OrientedBox3D",
					Version = 1
				};

				var minX = bimModelRevision.MinBoundary.X;
				var minY = bimModelRevision.MinBoundary.Y;
				var minZ = bimModelRevision.MinBoundary.Z;
				var maxX = bimModelRevision.MaxBoundary.X;
				var maxY = bimModelRevision.MaxBoundary.Y;
				var maxZ = bimModelRevision.MaxBoundary.Z;

				// Boundaries are treated as feet and rescaled to document units, while rotation
				// values are copied unchanged.
				if (Application.ActiveDocument.Units != Units.Feet)
				{
					var scale = UnitConversion.ScaleFactor(Units.Feet, Application.ActiveDocument.Units);
					minX *= scale;
					minY *= scale;
					minZ *= scale;
					maxX *= scale;
					maxY *= scale;
					maxZ *= scale;
				}

				orientedBox.Box[0] = new double[] { minX, minY, minZ };
				orientedBox.Box[1] = new double[] { maxX, maxY, maxZ };
				orientedBox.Rotation[0] = bimModelRevision.Rotation.X;
				orientedBox.Rotation[1] = bimModelRevision.Rotation.Y;
				orientedBox.Rotation[2] = bimModelRevision.Rotation.Z;

				clipPlanes.OrientedBox = orientedBox;
				clipPlanes.Unit = UnitConverter.UnitAbbreviation(Application.ActiveDocument.Units);
			}
			else
			{
				// Without a box, Planes is cleared and no Unit is set.
				clipPlanes.Planes = null;
			}

			return JsonConvert.SerializeObject(clipPlanes, Newtonsoft.Json.Formatting.None,
				Utilities.Helpers.JsonSerializerHelper.DefaultSerializerSettings);
		}

		public static void MoveToViewpoint(string cameraData, string sectionsData, string redlinesData)
		{
			Autodesk.Navisworks.Api.Viewpoint viewpoint =
				Application.ActiveDocument.CurrentViewpoint.CreateCopy();
			// A PropCat tool on the copied viewpoint is replaced by Pan before anything is
			// applied.
			if (viewpoint.Tool == Tool.PropCat)
			{
				viewpoint.Tool = Tool.Pan;
			}

			// Each step runs only when its string is non-empty. An exception in any step is
			// logged, skips the remaining steps and does not reach the caller.
			try
			{
				if (!string.IsNullOrEmpty(cameraData))
				{
					var camera = CameraConverter.ToAutodeskCommonCamera(cameraData);
					viewpoint.SetCamera(JsonConvert.SerializeObject(camera));
					// The camera is applied to the active view as a jump cut, with no animated
					// transition.
					Application.ActiveDocument.ActiveView.CopyViewpointFrom(viewpoint, ViewChange.JumpCut);
				}

				if (!string.IsNullOrEmpty(sectionsData))
				{
					var clipPlanes = JsonConvert.DeserializeObject<ClipPlaneSet>(sectionsData);
					if (clipPlanes != null)
					{
						// The source unit comes from the section's own Unit abbreviation first,
						// then from the camera data's units, and otherwise defaults to feet.
						var fromUnits = Units.Feet;
						if (!string.IsNullOrEmpty(clipPlanes.Unit))
						{
							fromUnits = UnitConverter.UnitFromAbbreviation(clipPlanes.Unit);
						}
						else
						{
							if (!string.IsNullOrEmpty(cameraData) &&
								CameraConverter.TryGetCameraUnits(cameraData, out var cameraUnits))
							{
								fromUnits = cameraUnits;
							}
						}

						clipPlanes = SectionsConverter.ConvertUnits(clipPlanes, fromUnits,
							Application.ActiveDocument.Units);
						var overrideSectionData = SectionsConverter.ToAutodeskClipPlanes(clipPlanes);
						Application.ActiveDocument.ActiveView.SetClippingPlanes(overrideSectionData);
					}
				}

				if (!string.IsNullOrEmpty(redlinesData))
				{
					Application.ActiveDocument.ActiveView.SetRedlines(redlinesData);
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log.Error("Exception caught in MoveToViewpoint:", ex);
			}
		}

		public static void MoveToViewpoint(CoordinationIssue issue)
		{
			// A null issue or an empty viewpoint list does nothing, and otherwise only the first
			// viewpoint is applied.
			if (issue?.Viewpoints == null || issue.Viewpoints.Length == 0)
			{
				return;
			}

			MoveToViewpoint(issue.Viewpoints[0].CameraData, issue.Viewpoints[0].SectionsData, issue.Viewpoints[0].RedlinesData);
		}

		public static DispatcherTimer GetDebounceTimer()
		{
			var filePath = Application.ActiveDocument.CurrentFileName;
			long sizeInMb = 0;

			// Check if the Document is not a new or centrally linked model ("Model1" / no fileName)
			if (!System.IO.Path.IsPathRooted(filePath) || !System.IO.File.Exists(filePath))
			{
				// Files that are unsaved or missing on disk get a fixed 500 ms interval.
				return new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
			}

			if (!string.IsNullOrEmpty(filePath))
			{
				sizeInMb = new System.IO.FileInfo(filePath).Length;
			}

			// The file length in bytes is rounded to whole megabytes of 1,000,000 bytes, then
			// clamped to the range 50..150.
			sizeInMb = (long)Math.Round(sizeInMb / 1_000_000.0);
			sizeInMb = Math.Max(sizeInMb, 50);
			sizeInMb = Math.Min(sizeInMb, 150);

			// The interval is 10 ms per megabyte, so it runs from 500 to 1500 ms. For example,
			// 230,000,000 bytes gives 230, clamped to 150, giving 1500 ms, while a 12 MB file
			// gives 500 ms. The timer is returned unstarted.
			var debounceToLoadLegacySectionCutPlanes = sizeInMb * 10;

			return new DispatcherTimer
			{
				Interval = TimeSpan.FromMilliseconds(debounceToLoadLegacySectionCutPlanes)
			};
		}

		private static bool IsSectionBoxEnabled(Boundary minBoundary, Boundary maxBoundary)
		{
			return !IsZeroBoundary(minBoundary) && !IsZeroBoundary(maxBoundary);
		}

		private static bool IsZeroBoundary(Boundary boundary)
		{
			return boundary.X == 0 && boundary.Y == 0 && boundary.Z == 0;
		}
	}
}
