using UnityEngine;
using System.Collections.Generic;

/*
 * Simple class that holds an array of world space transforms(Matrix4x4) that are used to represent the sections of the track. So that they can be converted into the local space of track element easily.
 * 
 * If transforms is empty, the sections will be the children of the attached gameObject.
 * 
 */
public class TrackElementSections : MonoBehaviour {
	/// <summary>
	/// When set and not empty, these are used instead of the children.
	/// </summary>
	public Transform[] transforms;
	
	private Matrix4x4[] _sections;
	public Matrix4x4[] sections {
		get {
			List<Transform> sectionsTransforms = new List<Transform>();
			if (transforms != null && transforms.Length>0)
				sectionsTransforms.AddRange(transforms);
			else
				for(int i = 0; i < transform.childCount; i++) {
					sectionsTransforms.Add(transform.GetChild(i));
				}
			
			_sections = new Matrix4x4[sectionsTransforms.Count];
			
			for(int i = 0; i < _sections.Length; i++) {
				// Each result is relative to this object, e.g. a child at local offset (0,0,5)
				// yields a translation of (0,0,5) whatever this object's world position.
				_sections[i] = transform.localToWorldMatrix.inverse * sectionsTransforms[i].localToWorldMatrix; //since these sections are the Track element, the section matrices can't be relative to the track element itself
			}
			
			return _sections;
		}
		set {
			_sections = value;
		}
	}
	
	public void SetSections(Matrix4x4[] sections) {
		this.sections = sections;
	}
	
}
