using UnityEngine;

public class VertexDrawer : MonoBehaviour 
{
	public Color colour;
	public float sphereRadius;
	public bool onlyWhileSelected = true;

   void OnDrawGizmos()
   {
       if( !onlyWhileSelected )
       {
           DrawGizmos();
            
       }
   }//end

   void OnDrawGizmosSelected()
   {
       if( onlyWhileSelected )
       {
           DrawGizmos();
           
       }
   }//end

   void 	DrawGizmos()
   {
	   Gizmos.color = colour;
	   
	   // store the mesh..
	   var mesh = GetComponent<MeshFilter>().sharedMesh;

	   // Vertices are scaled by lossyScale.x only; the transform's position and rotation are not
	   // applied.
	   foreach(Vector3 v in mesh.vertices)
	   {
			// Only draw the wireframe if this vertex is visible in the editor's scene window
			if(EditorStuff.IsPointInSceneView(v * transform.lossyScale.x))
				Gizmos.DrawSphere(v * transform.lossyScale.x, sphereRadius);
	   }
   }//end
}//end class
