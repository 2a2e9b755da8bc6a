/*
 * Looks up sprites by name from a list of sprites, building a name-to-sprite dictionary on the
 * first call.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class WAtlas : MonoBehaviour {

    public List<string> spritePathList = new List<string>();
    public List<Sprite> spriteList = new List<Sprite>();
    Dictionary<string, Sprite> _name2sprite_dict = new Dictionary<string, Sprite>();

    public Sprite GetSpriteByName(string name)
    {
        if(_name2sprite_dict.Count == 0)
        {
            // When two sprites share a name, the first one is kept and a warning is logged.
            foreach(Sprite sp in spriteList)
            {  
                if (_name2sprite_dict.ContainsKey(sp.name))
                {
                    Debug.LogWarning(gameObject.name + " 包含重名的图块!");
                    continue;
                }

                _name2sprite_dict.Add(sp.name, sp);
            }
        }

        Sprite outSprite = null;

        // An unknown name logs a warning and returns null.
        if ( !_name2sprite_dict.TryGetValue(name, out outSprite) )
        {
            Debug.LogWarning(gameObject.name + " 图集不包含[Sprite]" + name);
        }

        return outSprite;
    }
}
