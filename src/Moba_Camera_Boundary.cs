/*
 * Registers this object with the shared Moba_Camera_Boundaries list on Start, then moves it onto
 * the boundary layer, or, if that layer is not defined, records that and makes its collider a
 * trigger.
 */
using UnityEngine;

public class Moba_Camera_Boundary : MonoBehaviour
{
	public Moba_Camera_Boundaries.BoundaryType type = Moba_Camera_Boundaries.BoundaryType.none;
	public bool isActive = true;
	
	private void Start()
	{
		Moba_Camera_Boundaries.AddBoundary(this, type);
		
		if(LayerMask.NameToLayer(Moba_Camera_Boundaries.boundaryLayer) != -1)
		{
			gameObject.layer = LayerMask.NameToLayer(Moba_Camera_Boundaries.boundaryLayer);
		}
		else
		{
			Moba_Camera_Boundaries.SetBoundaryLayerExist(false);
			
			GetComponent<Collider>().isTrigger = true;
		}
	}
}
