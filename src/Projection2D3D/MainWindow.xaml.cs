/*
 * Each rendered frame, the mesh's triangles are projected from model space into viewport
 * coordinates and redrawn as red outlines on an overlay canvas. A button click rotates the camera
 * once, and later frames pick up the new view through the same projection.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Projection2D3D {
    public partial class MainWindow {
        public MainWindow() {
            InitializeComponent();
            // Rendering fires once per frame, so the overlay is rebuilt continuously and follows
            // camera changes.
            System.Windows.Media.CompositionTarget.Rendering += CompositionTarget_Rendering;
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            UpdateWireframe();
        }

        private void UpdateWireframe()
        {
            var geo = ModelVisual3D.Content as GeometryModel3D;
            // Clearing first keeps only the current frame's polygons on the canvas.
            CnvOverlay.Children.Clear();

            if (geo != null) {
                // The returned transform maps 3D model points to 2D viewport points, camera
                // projection included.
                var transform = ModelVisual3D.TransformToAncestor(Viewport);
                var mesh = geo.Geometry as MeshGeometry3D;

                // Each pass consumes three indices, one triangle, so the index count is expected
                // to be a multiple of three.
                for (int i = 0; i < mesh.TriangleIndices.Count;) {
                    var wireframeTriangle = new System.Windows.Shapes.Polygon();
                    wireframeTriangle.Stroke = System.Windows.Media.Brushes.Red;
                    wireframeTriangle.StrokeThickness = 1.0;

                    wireframeTriangle.Points.Add(transform.Transform(mesh.Positions[mesh.TriangleIndices[i++]]));
                    wireframeTriangle.Points.Add(transform.Transform(mesh.Positions[mesh.TriangleIndices[i++]]));
                    wireframeTriangle.Points.Add(transform.Transform(mesh.Positions[mesh.TriangleIndices[i++]]));

                    CnvOverlay.Children.Add(wireframeTriangle);
                }
            }
        }

        /// <summary>
        /// Disabling the sender limits the rotation to a single click.
        /// </summary>
        private void BtnRotate_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            (sender as System.Windows.UIElement).IsEnabled = false;
            TextBlock.Text = "Wireframe incorrect!";

            // This rotates by 40 degrees about an axis parallel to x passing through (-1,-1,0).
            var rotation = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), 40), new Point3D(-1, -1, 0));
            UpdateCamera(rotation);
        }

        private void UpdateCamera(Transform3D transform3D)
        {
            // The position is rotated about that center, while the two direction vectors get only
            // the rotation, without the center offset.
            Cam.Position = transform3D.Transform(Cam.Position);
            Cam.UpDirection = transform3D.Transform(Cam.UpDirection);
            Cam.LookDirection = transform3D.Transform(Cam.LookDirection);
        }
    }
}
