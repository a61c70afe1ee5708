/*
 * Reskins a scene for a given world. LoadWorldResources swaps each listed sprite and image for the
 * same-named asset in that world's resources folder and applies its configured color. Entries with
 * no such asset are made fully transparent instead. It then sets a per-world _HueShift on tinted
 * sprite, image and particle materials and per-world colors on colorised renderers. Only worlds 1
 * to 3 have tint and color values; any other world number leaves those unchanged. Awake prepares
 * the materials before any load: it writes a shared hue shift and gives each tinted UI image a
 * material copy of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class PZ_WorldResourcesController : MonoBehaviour {

    [SerializeField]
    string gamePathPrefix;

    [SerializeField]
    SpriteResource[] sprites;

    [SerializeField]
    ImageResource[] images;

    [SerializeField]
    TintSprite[] tintSprite;

    [SerializeField]
    TintImage[] tintImage;

    [SerializeField]
    TintParticles[] tintParticles;

    [SerializeField]
    ColoriseSprite[] coloriseSprite;

    [SerializeField]
    ColoriseImage[] coloriseImage;

    [SerializeField]
    int sharedHueShift;
	// Use this for initialization
	void Awake () {

        // Only the first entry's shared material asset is written. Every renderer using that asset
        // picks up sharedHueShift.
        if(tintParticles.Length != 0 )
        {
            tintParticles[0].Particles.sharedMaterial.SetInt("_HueShift", sharedHueShift);
        }

        if (tintSprite.Length != 0)
        {
            // Writing sharedMaterial changes the asset itself, unlike the per-renderer
            // Renderer.material used in LoadWorldResources.
            tintSprite[0].Sprite.sharedMaterial.SetInt("_HueShift", sharedHueShift);
        }

        // A UI image's material is the shared asset: each tinted image gets a copy of its own.
        for (int i = 0; i < tintImage.Length; i++)
        {
            tintImage[i].Image.material = new Material(tintImage[i].Image.material);
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Can be called again for another world, because each step overwrites the sprites, colors and
    /// hue shifts it sets.
    /// </summary>
    public void LoadWorldResources (int world)
    {
        if (sprites.Length != 0)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                // The current sprite's name is the lookup key. For example, prefix "X", world 2
                // and a sprite named "tree" load "Games/X/worldresources2/tree", so each world
                // folder needs an asset of that name.
                Sprite sprite = Resources.Load<Sprite>("Games/" + gamePathPrefix + "/worldresources" + world + "/" + sprites[i].Sprite.sprite.name);

                if (sprite == null)
                {
                    // When the asset is missing, the old sprite is kept but drawn fully
                    // transparent, which hides it for this world.
                    sprites[i].Sprite.color = new Color32(255, 255, 255, 0);
                }
                else
                {
                    sprites[i].Sprite.sprite = sprite;
                    sprites[i].Sprite.color = sprites[i].Color;
                }
            }
        }

        if (images.Length != 0)
        {
            for (int i = 0; i < images.Length; i++)
            {
                Sprite sprite = Resources.Load<Sprite>("Games/" + gamePathPrefix + "/worldresources" + world + "/" + images[i].Image.sprite.name);

                if (sprite == null)
                {
                    images[i].Image.color = new Color32(255, 255, 255, 0);
                }
                else
                {
                    images[i].Image.sprite = sprite;
                    images[i].Image.color = images[i].Color;
                }
            }
        }



        if (tintSprite.Length != 0)
        {
            for (int i = 0; i < tintSprite.Length; i++)
            {
                // Renderer.material gives this renderer its own material instance, so the hue
                // shift affects only this sprite.
                if (world == 1)
                {
                    tintSprite[i].Sprite.material.SetInt("_HueShift", tintSprite[i].HueShiftW1);
                }
                else if (world == 2)
                {
                    tintSprite[i].Sprite.material.SetInt("_HueShift", tintSprite[i].HueShiftW2);
                }
                else if (world == 3 )
                {
                    tintSprite[i].Sprite.material.SetInt("_HueShift", tintSprite[i].HueShiftW3);
                }
            }
        }

        if (tintImage.Length != 0)
        {
            for (int i = 0; i < tintImage.Length; i++)
            {
                if (world == 1)
                {
                    // These materials are the per-image copies made in Awake, so each image gets
                    // its own hue shift.
                    tintImage[i].Image.material.SetInt("_HueShift", tintImage[i].HueShiftW1);
                }
                else if (world == 2)
                {
                    tintImage[i].Image.material.SetInt("_HueShift", tintImage[i].HueShiftW2);
                }
                else if (world == 3)
                {
                    tintImage[i].Image.material.SetInt("_HueShift", tintImage[i].HueShiftW3);
                }
            }
        }

        if (tintParticles.Length != 0)
        {
            for (int i = 0; i < tintParticles.Length; i++)
            {
                if (world == 1)
                {
                    // Particles write the shared material, so every renderer using the same asset
                    // is shifted together.
                    tintParticles[i].Particles.sharedMaterial.SetInt("_HueShift", tintParticles[i].HueShiftW1);
                }
                else if (world == 2)
                {
                    tintParticles[i].Particles.sharedMaterial.SetInt("_HueShift", tintParticles[i].HueShiftW2);
                }
                else if (world == 3)
                {
                    tintParticles[i].Particles.sharedMaterial.SetInt("_HueShift", tintParticles[i].HueShiftW3);
                }
            }
        }

        if (coloriseSprite.Length != 0)
        {
            for (int i = 0; i < coloriseSprite.Length; i++)
            {
                if (world == 1)
                {
                    // Colors are Color32 values, one per world; worlds other than 1 to 3 keep the
                    // current color.
                    coloriseSprite[i].Sprite.color = coloriseSprite[i].ColorW1;
                }
                else if (world == 2)
                {
                    coloriseSprite[i].Sprite.color = coloriseSprite[i].ColorW2;
                }
                else if (world == 3)
                {
                    coloriseSprite[i].Sprite.color = coloriseSprite[i].ColorW3;
                }
            }
        }

        if (coloriseImage.Length != 0)
        {
            for (int i = 0; i < coloriseImage.Length; i++)
            {
                if (world == 1)
                {
                    coloriseImage[i].Image.color = coloriseImage[i].ColorW1;
                }
                else if (world == 2)
                {
                    coloriseImage[i].Image.color = coloriseImage[i].ColorW2;
                }
                else if (world == 3)
                {
                    coloriseImage[i].Image.color = coloriseImage[i].ColorW3;
                }
            }
        }
    }

    /// <summary>
    /// Sprite and color applied in LoadWorldResources when the world's asset is found.
    /// </summary>
    [System.Serializable]
    public struct SpriteResource
    {
        public SpriteRenderer Sprite;
        public Color Color;
    }

    [System.Serializable]
    public struct ImageResource
    {
        public Image Image;
        public Color Color;
    }

    [System.Serializable]
    public struct TintSprite
    {
        /// <summary>
        /// Sprite renderer whose material gets _HueShift set to the value matching the loaded
        /// world.
        /// </summary>
        public SpriteRenderer Sprite;
        public int HueShiftW1;
        public int HueShiftW2;
        public int HueShiftW3;
    }

    [System.Serializable]
    public struct TintImage
    {
        public Image Image;
        public int HueShiftW1;
        public int HueShiftW2;
        public int HueShiftW3;
    }

    [System.Serializable]
    public struct TintParticles
    {
        /// <summary>
        /// Particle renderer whose shared material gets the world's _HueShift.
        /// </summary>
        public ParticleSystemRenderer Particles;
        public int HueShiftW1;
        public int HueShiftW2;
        public int HueShiftW3;
    }

    [System.Serializable]
    public struct ColoriseSprite
    {
        /// <summary>
        /// Sprite renderer recolored with the Color32 matching the loaded world.
        /// </summary>
        public SpriteRenderer Sprite;
        public Color32 ColorW1;
        public Color32 ColorW2;
        public Color32 ColorW3;
    }

    [System.Serializable]
    public struct ColoriseImage
    {
        public Image Image;
        public Color32 ColorW1;
        public Color32 ColorW2;
        public Color32 ColorW3;
    }


}
