/*
 * Runs on a camera, sweeping a grid of raycasts across its view every frame and recording the
 * instance IDs of hit objects that have renderers. The first time an object is recorded, the main
 * texture of each of its materials is set to null. Rays pass through surfaces with Transparent or
 * Particle shaders and stop at the first other one. Pressing F2 writes a comma-separated list of
 * MeshRenderer objects that have colliders but were never recorded to ObjectsToDelete.txt under
 * Application.dataPath. Awake sets the far clip plane to 55 and the ambient light to black.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class VisibilityCheck : MonoBehaviour {

		/// <summary>
		/// Taken from the same GameObject; without a camera, Update skips the sweep but still
		/// handles F2.
		/// </summary>
		private Camera myCamera;
		/// <summary>
		/// IDs accumulate for the component's lifetime; Contains scans the list linearly.
		/// </summary>
		private List<int> visibleObjects = new List<int>();

		void Awake(){
				myCamera = GetComponent<Camera>();
				myCamera.farClipPlane = 55;
				RenderSettings.ambientLight = Color.black;
		}

		void Update(){
				if (myCamera != null) {
						float fov = myCamera.fieldOfView;
						// Converts the vertical field of view to a horizontal one: 60 degrees at a
						// 16:9 aspect gives 2 * atan(0.577 * 1.778), about 91.5 degrees. With
						// 2-degree steps that makes 46 yaw by 30 pitch values, 1,380 rays per
						// frame.
						float horizontalFov = 2f * Mathf.Atan(Mathf.Tan(fov * Mathf.Deg2Rad / 2f) * myCamera.aspect) * Mathf.Rad2Deg;
						float far = myCamera.farClipPlane;
						Transform myTransform = transform;
						RaycastHit[] hits;
						// Rays are spaced every 2 degrees on both axes, in the camera's own axes: the yaw
						// spans the horizontal field of view, the pitch the vertical one.
						for(float yaw = -horizontalFov/2f; yaw < horizontalFov/2f; yaw+=2) {
								for(float pitch = -fov /2f; pitch < fov/2f; pitch+=2) {
										Quaternion rotation = Quaternion.Euler(pitch, yaw, 0);
										// Rotating by the camera's rotation first keeps the grid
										// in camera space.
										Ray ray = new Ray(myTransform.position, (myTransform.rotation * rotation * Vector3.forward).normalized);
										hits = Physics.RaycastAll(ray, far);
										// RaycastAll returns the hits in no set order, so they are taken nearest first.
										Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
										if(hits.Length> 0){
												Vector3 farPoint = Vector3.zero;
												foreach(RaycastHit hit in hits){
														if(hit.transform.renderer) {
																bool isTransparent = false;
																Material[] mats = hit.transform.renderer.sharedMaterials;
																// Null material slots are skipped; any single
																// Transparent or Particle shader marks the whole hit
																// as see-through.
																for(int i = 0; i < mats.Length; i++){
																		if(mats[i] == null){
																				continue;
																		}
																		string shaderName = mats[i].shader.name;
																		isTransparent = shaderName.Contains("Transparent") || shaderName.Contains("Particle");
																		if(isTransparent){
																				break;
																		}
																}
																int id = hit.collider.gameObject.GetInstanceID();
																if(!visibleObjects.Contains(id)){
																		visibleObjects.Add(id);
																		// renderer.materials returns per-renderer instances,
																		// so clearing textures here leaves the shared
																		// material assets unchanged.
																		for(int i = 0; i < hit.transform.renderer.materials.Length; i++){
																				if(hit.transform.renderer.materials[i] != null){
																						hit.transform.renderer.materials[i].mainTexture = null;
																				}
																		}
																}
																// The debug line below is drawn to the last surface
																// considered, in the Scene view.
																farPoint = hit.point;
																if(!isTransparent){
																		break;
																}
														}
												}
												Debug.DrawLine(myTransform.position, farPoint, Color.green);
										}
								}
						}
				}
				if (Input.GetKeyDown (KeyCode.F2)) {
						StringBuilder sb = new StringBuilder ();
						int count = 0;
						MeshRenderer[] rs = GameObject.FindObjectsOfType<MeshRenderer>();
						for(int i = 0; i < rs.Length; i++){
								int id = rs [i].gameObject.GetInstanceID ();
								// Objects without a collider are left out, since the raycasts
								// could never have recorded them.
								if (!visibleObjects.Contains (id) && rs [i].gameObject.collider != null) {
										if(count > 0){
												sb.Append(",");
										}
										sb.Append(id);
										count++;
								}
						}
						Debug.Log (count + " Objects Collected...");
						// The file is overwritten on each F2 press.
						System.IO.File.WriteAllText (System.IO.Path.Combine (Application.dataPath, "ObjectsToDelete.txt"), sb.ToString ());
				}
		}
}
