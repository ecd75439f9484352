/*
 * Runs a two-point calibration on the 3D model inside Navisworks, driven by PubSub notifications.
 * CalibrateStart fits a top view to the model and clears state. Each click then picks a model
 * point: the first click sets A, and later clicks set or replace B. Render draws the markers and
 * the A–B line. SaveModelPicking publishes the model XY of both points and their normalized view
 * positions. The CalibrateEnd or CalibrateCancel notification clears the points and returns the
 * tool to idle.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Veldalin.Vdc.Navisworks.Helpers;
using System;
using System.Linq;

namespace Veldalin.Vdc.Navisworks
{
  [Plugin("PluginCalibrate", "PRCR")]
  public class PluginCalibrate : ToolPlugin, IDisposable, ICalibrateCancel, ISubscriber, ICalibrateStart, ISaveModelPicking, ICalibrateEnd
  {
    /// <summary>
    /// Pixel coordinates of the clicks that produced A and B.
    /// </summary>
    private Point2D _2dA, _2dB;
    /// <summary>
    /// World-space hit points; null means not picked yet, and B is only set once A exists.
    /// </summary>
    private Point3D _3dA, _3dB;
    /// <summary>
    /// None while idle and Model while picking; gates both MouseDown and Render.
    /// </summary>
    private CalibrationSource _calibrationSource = CalibrationSource.None;
    private bool disposedValue;

    public PluginCalibrate()
    {
      // Registers for the calibrate start, cancel, end and save notifications that drive the
      // workflow.
      PubSub.Instance.Subscribe(this);
    }

    public override bool MouseDown(View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset)
    {
      // Clicks only pick points during a model calibration; in every case both redraws are
      // requested so the markers refresh.
      if (_calibrationSource == CalibrationSource.Model)
      {
        CheckModelClick(view, x, y);
      }
      Application.ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.All);
      Application.ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.RenderOverlay);
      
      return false;
    }

    /// <summary>
    /// Expects both A and B to be set. Publishes CalibrateResult with their model XY and
    /// CalibrateEnd with their projected view positions, in that order.
    /// </summary>
    private bool CheckDoneClick()
    {
      Point2D a;
      Point2D b;

      BoundingBox3D model = Application.ActiveDocument.GetBoundingBox();

      double xmin, xmax;
      if (_3dA.X < _3dB.X)
      {
        xmin = _3dA.X;
        xmax = _3dB.X;
      }
      else
      {
        xmin = _3dB.X;
        xmax = _3dA.X;
      }

      double ymin, ymax;
      if (_3dA.Y < _3dB.Y)
      {
        ymin = _3dA.Y;
        ymax = _3dB.Y;
      }
      else
      {
        ymin = _3dB.Y;
        ymax = _3dA.Y;
      }

      // The view is refitted around the two picked points with each bound scaled by 1.2.
      // AdjustViewToOrthoTop divides the centre by the same 1.2, so the view stays centred on
      // the points whatever their sign.
      var over = 1.2;
      var ptBasePointPaddingMax = new Point3D(xmax * over, ymax * over, model.Max.Z * over);
      NavisworksViews.AdjustViewToOrthoTop(new Point3D(xmin * over, ymin * over, model.Min.Z * over), ptBasePointPaddingMax);

      // Reads the camera after the view refit above, so the projection uses the refitted extents.
      var data = Application.ActiveDocument.ActiveView.CreateViewpointCopy().GetCamera().ToAutodeskCommonCamera();
      var position = new Vector3D(data.Position[0], data.Position[1], data.Position[2]);
      var viewUpDirection = new Vector3D(data.UpDirection[0], data.UpDirection[1], data.UpDirection[2]);
      // Crossing the view direction with the up vector gives the screen-right axis, which is then
      // normalized.
      var viewDirection = new Vector3D(data.ViewDirection[0], data.ViewDirection[1], data.ViewDirection[2]).Cross(viewUpDirection).Normalize();
      var X = (viewDirection.X * _3dA.X + viewDirection.Y * _3dA.Y + viewDirection.Z * _3dA.Z) - position.X; // A
      var Y = (viewUpDirection.X * _3dA.X + viewUpDirection.Y * _3dA.Y + viewUpDirection.Z * _3dA.Z) - position.Y; // A
      // Projects A onto the right and up axes, offsets by the camera position, and scales by the
      // view extents plus 0.5. For example, X = 25 with HorizontalExtent = 100 gives 0.75.
      a = new Point2D(X / data.HorizontalExtent + 0.5, Y / data.VerticalExtent + 0.5);
      X = (viewDirection.X * _3dB.X + viewDirection.Y * _3dB.Y + viewDirection.Z * _3dB.Z) - position.X; // B
      Y = (viewUpDirection.X * _3dB.X + viewUpDirection.Y * _3dB.Y + viewUpDirection.Z * _3dB.Z) - position.Y; // B
      b = new Point2D(X / data.HorizontalExtent + 0.5, Y / data.VerticalExtent + 0.5);

      PubSub.Instance.Publish(Notification.CalibrateResult, CalibrationSource.Model, new Point2D(_3dA.X, _3dA.Y), new Point2D(_3dB.X, _3dB.Y));
      PubSub.Instance.Publish(Notification.CalibrateEnd, CalibrationSource.Model, a, b);
      return true;
    }

    private void CheckModelClick(View view, int x, int y)
    {
      // A click that hits no geometry returns null and leaves both points unchanged.
      PickItemResult pickItemResult = view.PickItemFromPoint(x, y);
      if (pickItemResult == null)
      {
        return;
      }
      // The object cast forces a reference null test, bypassing any overloaded == on Point3D.
      if ((object)_3dA == null)
      {
        _2dA = new Point2D(x, y);
        _3dA = pickItemResult.Point;
      }
      else
      {
        _2dB = new Point2D(x, y);
        _3dB = pickItemResult.Point;
        // Each click after A replaces B and republishes, so listeners always see the latest pair.
        PubSub.Instance.Publish(Notification.CalibrateResult, CalibrationSource.Model, new Point2D(_3dA.X, _3dA.Y), new Point2D(_3dB.X, _3dB.Y));
      }
    }

    public override void Render(View view, Graphics graphics)
    {
      if (_calibrationSource == CalibrationSource.None)
        return;
      if (_calibrationSource == CalibrationSource.Model)
      {
        if (_3dA != null)
        {
          DrawModelPoint(graphics, _3dA, "A");
        }
        if (_3dB != null)
        {
          DrawModelPoint(graphics, _3dB, "B");
        }
        if (_3dA != null && _3dB != null)
        {
          // Both ends are lifted to the bounding box's maximum Z, so the segment lies at or above
          // every model element.
          var maxZBoundingBox = Application.ActiveDocument.GetBoundingBox(false).Max.Z;
          var ptA = new Point3D(_3dA.X, _3dA.Y, maxZBoundingBox);
          var ptB = new Point3D(_3dB.X, _3dB.Y, maxZBoundingBox);
          DrawModelLineAB(graphics, ptA, ptB);
        }
      }
    }


    public override void OverlayRender(View view, Graphics graphics)
    {
    }

    public void CalibrateCancel(CalibrationSource source)
    {
      // Also reacts to DrawingAndModel, so a combined cancel clears the model-side points too.
      if (source != CalibrationSource.Model && source != CalibrationSource.DrawingAndModel)
        return;
      _calibrationSource = CalibrationSource.None;     
      _2dA = null;
      _2dB = null;
      _3dA = null;
      _3dB = null;
      Application.ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.All);
      Application.ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.RenderOverlay);
    }

    /// <summary>
    /// The two point arguments are ignored; only the source decides whether to reset.
    /// </summary>
    public void CalibrateEnd(CalibrationSource src, Point2D __, Point2D ___)
    {
      if (src == CalibrationSource.Model)
      {
        CalibrateCancel(src); //End is Cancel in this context
      }
    }

    public void CalibrateStart(CalibrationSource source)
    {
      if (source == CalibrationSource.Model)
      {
        // Fits an orthographic top view to the whole model before picking starts, with each bound
        // scaled by 1.2.
        var model = Application.ActiveDocument.GetBoundingBox();
        var over = 1.2;
        var ptBasePointPaddingMax = new Point3D((model.Max.X * over), (model.Max.Y * over), model.Max.Z * over);
        NavisworksViews.AdjustViewToOrthoTop(new Point3D(model.Min.X * over, model.Min.Y * over, model.Min.Z * over), ptBasePointPaddingMax);
   
        // Point state is cleared here, so a restart never keeps picks from a previous run.
        _calibrationSource = source;
        this._2dA = null;
        this._2dB = null;
        this._3dA = null;
        this._3dB = null;
        Application.ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.All);
        Application.ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.RenderOverlay);
      }
    }

    private void DrawModelPoint(Graphics graphics, Point3D point, string text)
    {
      var data = Application.ActiveDocument.ActiveView.CreateViewpointCopy().GetCamera().ToAutodeskCommonCamera();

      // Marker size scales with the smaller view extent divided by 1000. For example, extents 200
      // and 100 give 0.1, and the solid inner sphere then has size 0.416.
      var min = data.HorizontalExtent < data.VerticalExtent ? data.HorizontalExtent : data.VerticalExtent;
      var projectedExtent = (float)(min) / 1000.0f;
      graphics.BeginModelContext();

      //background blue
      var size = 4.16 * projectedExtent;
      graphics.Color(Autodesk.Navisworks.Api.Color.FromByteRGB(
        r: (byte)37,
        g: (byte)159,
        b: (byte)216), 1);
      // Four concentric spheres are drawn from smallest to largest: solid blue, two
      // half-transparent blue, and a faint white outermost.
      graphics.Sphere(point, size);

      //background transparent blue
      size = 6.24 * projectedExtent;
      graphics.Color(Autodesk.Navisworks.Api.Color.FromByteRGB(
        r: (byte)37,
        g: (byte)159,
        b: (byte)216), 0.5);
      graphics.Sphere(point, size);

      //background transparent blue
      size = 13.01 * projectedExtent;
      graphics.Color(Autodesk.Navisworks.Api.Color.FromByteRGB(
        r: (byte)37,
        g: (byte)159,
        b: (byte)216), 0.5);
      graphics.Sphere(point, size);

      //background transparent white
      size = 14.57 * projectedExtent;
      graphics.Color(Autodesk.Navisworks.Api.Color.FromByteRGB(
        r: (byte)255,
        g: (byte)255,
        b: (byte)255), 0.2);
      graphics.Sphere(point, size);

      graphics.Color(Autodesk.Navisworks.Api.Color.FromByteRGB(
        r: (byte)37,
        g: (byte)159,
        b: (byte)216), 1);

      // Derived from the last sphere size (14.57 × extent × 0.9) and truncated to int when passed
      // to Text2D.
      var textSize = size * 0.9;
      var font = new TextFontInfo(fontName: "Roboto", size: 12, weight: 50, italic: false, bold: false);
     
      //text
      graphics.Text2D(font, text, new Point2D(point.X, point.Y), (int)textSize, (int)textSize);

      graphics.EndModelContext();
    }

    private void DrawModelLineAB(Graphics graphics, Point3D a, Point3D b)
    {
      if (a == null || b == null)
        return;
      graphics.BeginModelContext();
      // A wide translucent white line is drawn first, then a narrower solid blue line over it,
      // which gives the blue line a pale outline.
      graphics.Color(Autodesk.Navisworks.Api.Color.FromByteRGB(
        r: (byte)255,
        g: (byte)255,
        b: (byte)255), 0.25);
      graphics.LineWidth(4);
      graphics.Line(a, b);

      graphics.Color(Autodesk.Navisworks.Api.Color.FromByteRGB(
        r: (byte)37,
        g: (byte)159,
        b: (byte)216), 1);
      graphics.LineWidth(2);
      graphics.Line(a, b);

      graphics.EndModelContext();
    }

    public void SaveModelPicking()
    {
      // The bool result of CheckDoneClick is discarded.
      CheckDoneClick();
    }

    protected virtual void Dispose(bool disposing)
    {
      // The disposedValue guard makes repeated Dispose calls do nothing.
      if (!disposedValue)
      {
        if (disposing)
        {
          // The point objects are released only on explicit disposal, not from a finalizer path.
          _2dA?.Dispose();
          _2dB?.Dispose();
          _3dA?.Dispose();
          _3dB?.Dispose();
        }

        disposedValue = true;
      }
    }

    public void Dispose()
    {
      Dispose(disposing: true);
    }
  }
}
