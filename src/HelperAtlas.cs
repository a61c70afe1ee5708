/*
 * Loads all sprites under one Resources path into a dictionary keyed by sprite name, once, from
 * the first instance's Awake; other classes look sprites up through the static instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelperAtlas : MonoBehaviour
{
    public static HelperAtlas instance;

    private Dictionary<string, Sprite> _sprites;
    public Dictionary<string, Sprite> AllSprites
    {
        get { return _sprites; }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;

            var sprites = Resources.LoadAll<Sprite>("Games/QuavebexGames/Atlas_GamesMenus");
            _sprites = new Dictionary<string, Sprite>();
            foreach (var sprite in sprites)
            {
                _sprites.Add(sprite.name, sprite);
            }
        }
    }
}
