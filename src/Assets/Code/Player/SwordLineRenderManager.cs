using UnityEngine;

/// <summary>
/// Sends trail points for each attack ID to one renderer in a fixed pool.
/// </summary>
public class SwordLineRenderManager : Singleton<SwordLineRenderManager>
{
    public SwordLineRenderer[] Renderers;

	public void AddPoints(int attackID, Vector3 point1, Vector3 point2)
	{
		SwordLineRenderer renderer = getRenderer(attackID);
		renderer.AddPoints(point1, point2);
	}

	/// <summary>
	/// Lookup order: first a renderer already holding the ID, then a free one (ID 0 or less;
	/// renderers reset to -1 when they empty), and otherwise renderer 0 is taken over.
	/// </summary>
	SwordLineRenderer getRenderer(int attackID)
	{
		for (int i = 0; i < Renderers.Length; i++)
		{
			if (Renderers[i].AttackID == attackID)
				return Renderers[i];
		}

		for (int i = 0; i < Renderers.Length; i++)
		{
			if (Renderers[i].AttackID <= 0)
			{
				Renderers[i].AttackID = attackID;
				return Renderers[i];
			}
		}
			
		Renderers[0].AttackID = attackID;
		return Renderers[0];
	}
}
