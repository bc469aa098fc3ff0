using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a trail of blade edge pairs that shrink toward their midpoints and vanish. It feeds the
/// points left to a LineRenderer each frame and frees AttackID once it is empty.
/// </summary>
public class SwordLineRenderer : MonoBehaviour
{
	bool _flip;
	List<Vector3> _worldPositions;
	LineRenderer _lineRenderer;

    public int AttackID { get; set; }

	public void Awake()
	{
		AttackID = -1;
		_lineRenderer = GetComponent<LineRenderer> ();
		_worldPositions = new List<Vector3> ();
	}

	public void AddPoints(Vector3 point1, Vector3 point2)
	{
		// Pair order alternates so that consecutive pairs join end to end and the strip zigzags
		// across the swept area.
		_worldPositions.Add(_flip ? point1 : point2);
		_worldPositions.Add(_flip ? point2 : point1);
		_flip = !_flip;
	}

	void Update()
	{
		float distanceToMove = 1.0f * Time.deltaTime;
		for (int i = _worldPositions.Count - 1; i >= 0; i -= 2)
		{
			Vector3 point1 = _worldPositions[i - 1];
			Vector3 point2 = _worldPositions[i];
			Vector3 middle = (point1 + point2) / 2.0f;

			_worldPositions[i - 1] = point1 + (middle - point1).normalized * distanceToMove;
			_worldPositions[i] = point2 + (middle - point2).normalized * distanceToMove;

			// Each end moves 1 unit per scaled second, so an end 0.25 from the middle drops below
			// 0.1 after about 0.15 s.
			if ((_worldPositions[i] - middle).magnitude < 0.1f)
			{
				_worldPositions.RemoveAt(i - 1);
				_worldPositions.RemoveAt(i - 1);

				if (_worldPositions.Count == 0)
				{
					_lineRenderer.SetVertexCount(0);
                    AttackID = -1;
				}
			}
		}

		if (_worldPositions.Count > 0)
		{
			_lineRenderer.SetVertexCount(_worldPositions.Count);
			for (int i = 0; i < _worldPositions.Count; i++)
			{
				_lineRenderer.SetPosition(i, _worldPositions[i]);
			}
		}
	}
}
