using UnityEngine;

public class simpleBoundingBox : MonoBehaviour {
	public bool _bIsSelected = true;
	
	/// <summary>
	/// With _bIsSelected true the box also draws while unselected.
	/// </summary>
	void OnDrawGizmos()
	{
		if (_bIsSelected)
			this.OnDrawGizmosSelected();
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;

		// Objects without a renderer draw nothing.
		if (transform.renderer != null)
		{
			//draw a sphere at the center
			Gizmos.DrawSphere(transform.renderer.bounds.center,0.1f);
			
			//draw wire cube around the shape which is selected            
			Gizmos.DrawWireCube(transform.renderer.bounds.center, transform.renderer.bounds.size);
		}
	}
}
