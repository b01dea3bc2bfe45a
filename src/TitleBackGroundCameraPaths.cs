/*
 * Stores camera path objects by name: GetPath finds a path by stage name, and RandomSelect picks
 * one at random.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Codex;

public class TitleBackGroundCameraPaths : ScriptableObject
{		
	[SerializeField]
	private List<GameObject> paths;

	public GameObject GetPath(string stageName)
	{
		if(paths.NullOrEmpty())
		{
			return null;
		}

		// Skips null entries and returns the first path whose object name matches exactly, or null
		// when none matches.
		return this.paths.Where(p => p != null).FirstOrDefault(p => p.name == stageName);
	}

    public int PathCount()
    {
        return this.paths.Count;
    }

    public GameObject RandomSelect()
    {
        // The upper bound of Random.Range(int, int) is exclusive, so the index runs from 0 to
        // Count - 1.
        int num = UnityEngine.Random.Range(0, this.paths.Count);

        return this.paths[num];
    }
}
