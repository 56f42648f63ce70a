/*
 * Draws a polyline with a LineRenderer under a named canvas and re-applies it every frame. Init
 * creates and configures the renderer and stores the source points and width. Update then sets
 * either those originals or, when UtilUI.CheckAspectProblem is true, points from
 * ConvertAspectProblem with the width scaled by GetRateAspectProblem. Init must run before the
 * first Update, which reads both fields.
 */
using UnityEngine;

namespace EllaVik
{
    public class UILine : MonoBehaviour
    {
        /// <summary>
        /// Unconverted points. Update always derives the drawn positions from these, so changes
        /// must go through SetPositions.
        /// </summary>
        private Vector3[] _points;

        private LineRenderer _lineRenderer;

        //太さ
        private float _lineW;

        public void Init(string canvasName, Vector3[] points, float lineW, Color col)
        {
            var canvas = UtilUI.InitCanvas(canvasName);
            transform.SetParent(canvas.transform, false);

            _lineRenderer = gameObject.AddComponent<LineRenderer>();
            _lineRenderer.positionCount = points.Length;
            _lineRenderer.SetPositions(points);
            _points = points;
            _lineRenderer.startWidth = lineW;
            _lineRenderer.endWidth = lineW;
            _lineW = lineW;

            _lineRenderer.material = new Material(Shader.Find("Sprites/Default"));
            _lineRenderer.startColor = col;
            _lineRenderer.endColor = col;
            // Zero cap and corner vertices give square ends and sharp joins until SetOptForm
            // changes them.
            _lineRenderer.numCapVertices = 0;
            _lineRenderer.numCornerVertices = 0;
            _lineRenderer.loop = false;
        }
        public void SetOptForm(int numCap, int numCorner)
        {
            var lr = GetComponent<LineRenderer>();
            lr.numCapVertices = numCap;
            lr.numCornerVertices = numCorner;
        }
        public void SetOptLoop(bool loop)
        {
            var lr = GetComponent<LineRenderer>();
            lr.loop = loop;
        }
        public void SetPositions(Vector3[] points)
        {
            _lineRenderer.positionCount = points.Length;
            _lineRenderer.SetPositions(points);
            _points = points;
        }

        private void Update()
        {
            if (UtilUI.CheckAspectProblem())
            {
                //修正
                Vector3[] pts = new Vector3[_points.Length];
                for (int loop = 0; loop < _points.Length; loop++)
                {
                    var src = _points[loop];

                    var dst = UtilUI.ConvertAspectProblem(src.x, src.y);

                    // Only x and y are converted; z is kept from the source point.
                    pts[loop] = new Vector3(dst.x, dst.y, src.z);
                }
                _lineRenderer.SetPositions(pts);
                var lineW = _lineW * UtilUI.GetRateAspectProblem();
                _lineRenderer.startWidth = lineW;
                _lineRenderer.endWidth = lineW;
            }
            else
            {
                _lineRenderer.SetPositions(_points);
                _lineRenderer.startWidth = _lineW;
                _lineRenderer.endWidth = _lineW;
            }
        }
    }
}
