/*
 * Collects this object's renderer materials in Awake and registers with QualityManager, which
 * calls SetShader when the preset changes; Start applies the current preset's shader once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShaderSwitcher : MonoBehaviour
{
	public bool ignoreChildren;

	private List<Material> materials = new List<Material>();
	
	void OnDestroy()
	{
		QualityManager.Instance.RemoveObject(this);
	}
	
	void Awake ()
	{
	    if(!ignoreChildren)
		{
            Renderer[] children = GetComponentsInChildren<Renderer>();
            for (int k = 0; k < children.Length; k++)
            {
                for (int i = 0; i < children[k].materials.Length; i++)
                {
                    if (children[k].tag != "FX")
                    {
                        // Renderers tagged FX are skipped so effect materials keep their shader.
                        // Renderer.materials returns this renderer's own material instances, so
                        // shared assets are not changed.
                        materials.Add(children[k].materials[i]);
                    }
                }
            }
	    }
	    else
	    {
	        Renderer r = GetComponent<Renderer>();
            if (r != null)
            {
                for (int i = 0; i < r.materials.Length; i++)
                {
                    materials.Add(r.materials[i]);
                }
	        }

	    }

        QualityManager.Instance.AddObject(this);
	}
	
	void Start ()
	{
		if(QualityManager.Instance.CurrentQuality != null)
			SetShader(QualityManager.Instance.CurrentQuality.objectShader);	
	}
	
	public void SetShader(Shader shader)
	{
		// Only the first material is checked: if it already uses the shader, none of the materials
		// is changed.
		if (materials.Count > 0 && materials[0].shader != shader)
		{
			for(int i=0; i<materials.Count; i++)
			{
				materials[i].shader = shader;
			}
		}
	}
}
