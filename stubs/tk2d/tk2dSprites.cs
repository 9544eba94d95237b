// Stand-in for 2D Toolkit's sprites. The sprite art is missing: a placeholder collection gives each
// sprite name an id the first time it is asked for and keeps the name, so CurrentSprite.name tells
// which sprite is shown.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	readonly List<tk2dSpriteDefinition> definitions = new List<tk2dSpriteDefinition>();
	internal static tk2dSpriteCollectionData placeholder;

	internal static tk2dSpriteCollectionData Placeholder
	{
		get
		{
			if (placeholder == null)
			{
				GameObject g = new GameObject("Placeholder sprite collection");
				DontDestroyOnLoad(g);
				placeholder = g.AddComponent<tk2dSpriteCollectionData>();
			}
			return placeholder;
		}
	}

	/// <summary>
	/// Returns a fresh copy on each call; in tk2d, spriteDefinitions is a public array field.
	/// </summary>
	public tk2dSpriteDefinition[] spriteDefinitions { get { return definitions.ToArray(); } }

	public int GetSpriteIdByName(string name)
	{
		int id = definitions.FindIndex(d => d.name == name);
		if (id >= 0) return id;
		definitions.Add(new tk2dSpriteDefinition { name = name });
		return definitions.Count - 1;
	}

	internal tk2dSpriteDefinition Definition(int id)
	{
		return id >= 0 && id < definitions.Count ? definitions[id] : null;
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	[SerializeField] tk2dSpriteCollectionData collection;
	public int spriteId;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection != null ? collection : collection = tk2dSpriteCollectionData.Placeholder; }
		set { collection = value; }
	}
	public tk2dSpriteDefinition CurrentSprite { get { return Collection.Definition(spriteId); } }
	public int GetSpriteIdByName(string name) { return Collection.GetSpriteIdByName(name); }
	/// <summary>
	/// Only the id changes here; tk2d's SetSprite also rebuilds the sprite's mesh.
	/// </summary>
	public void SetSprite(int newSpriteId) { spriteId = newSpriteId; }
	public void SetSprite(string spriteName) { spriteId = GetSpriteIdByName(spriteName); }
	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId) { Collection = newCollection; spriteId = newSpriteId; }
	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName) { Collection = newCollection; SetSprite(spriteName); }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(50, 50);
	public Anchor anchor = Anchor.LowerLeft;
}

public class tk2dSpriteAnimator : MonoBehaviour { }
