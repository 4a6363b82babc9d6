using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Small helpers shared by the scripts: resources, pointer input, textures and texts.
/// </summary>
public static class H
{
    /// <summary>
    /// Loads Resources/folder/name; null when there is no such resource.
    /// </summary>
    public static Object GetResource(string name, string folder)
    {
        return Resources.Load(folder + "/" + name);
    }

    public static Sprite GetResourceSprite(string name, string folder)
    {
        return Resources.Load<Sprite>(folder + "/" + name);
    }

    /// <summary>
    /// Screen position of the mouse or touch, in pixels from the bottom left.
    /// </summary>
    public static Vector3 PointerPosition
    {
        get
        {
            return Input.mousePosition;
        }
    }

    /// <summary>
    /// True only in the frame the pointer went down.
    /// </summary>
    public static bool IsPointerDown()
    {
        return Input.GetMouseButtonDown(0);
    }

    /// <summary>
    /// True only in the frame the pointer went up.
    /// </summary>
    public static bool IsPointerUp()
    {
        return Input.GetMouseButtonUp(0);
    }

    /// <summary>
    /// Whether the pointer is over a UI object, so a press there is not also taken by the board.
    /// </summary>
    public static bool IsPointerOverUIObject()
    {
        if (EventSystem.current == null)
        {
            return false;
        }
        return EventSystem.current.IsPointerOverGameObject();
    }

    public static void ClearPixels(Texture2D texture, Color color)
    {
        Color[] pixels = new Color[texture.width * texture.height];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = color;
        }
        texture.SetPixels(pixels);
        texture.Apply();
    }

    /// <summary>
    /// Copies the part of src given by srcRect (in 0..1 of its size) into dst with its bottom left
    /// at pixel x,y; pixels falling outside dst are left out.
    /// </summary>
    public static void CopyTexture2D(Texture2D src, Rect srcRect, Texture2D dst, int x, int y)
    {
        int srcX = Mathf.FloorToInt(srcRect.x * src.width);
        int srcY = Mathf.FloorToInt(srcRect.y * src.height);
        int width = Mathf.FloorToInt(srcRect.width * src.width);
        int height = Mathf.FloorToInt(srcRect.height * src.height);
        for (int j = 0; j < height; j++)
        {
            int dstY = y + j;
            if (dstY < 0 || dstY >= dst.height)
            {
                continue;
            }
            for (int i = 0; i < width; i++)
            {
                int dstX = x + i;
                if (dstX < 0 || dstX >= dst.width)
                {
                    continue;
                }
                dst.SetPixel(dstX, dstY, src.GetPixel(srcX + i, srcY + j));
            }
        }
        dst.Apply();
    }

    /// <summary>
    /// A sprite showing the whole texture, pivot in the middle.
    /// </summary>
    public static Sprite CreateSprite(Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Writes the texture as a PNG file, creating its folder when missing.
    /// </summary>
    public static void SaveTextureToPNG(Texture2D texture, string path)
    {
        string folder = Path.GetDirectoryName(path);
        if (folder != "" && !Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        File.WriteAllBytes(path, texture.EncodeToPNG());
    }

    /// <summary>
    /// A new texture of the source scaled by scaleRate, each pixel taken from the nearest source
    /// pixel.
    /// </summary>
    public static Texture2D CloneTexture2D(Texture2D src, float scaleRate)
    {
        int width = Mathf.Max(1, Mathf.RoundToInt(src.width * scaleRate));
        int height = Mathf.Max(1, Mathf.RoundToInt(src.height * scaleRate));
        Texture2D texture = new Texture2D(width, height);
        for (int j = 0; j < height; j++)
        {
            int srcY = Mathf.Min(src.height - 1, (int)(j / scaleRate));
            for (int i = 0; i < width; i++)
            {
                int srcX = Mathf.Min(src.width - 1, (int)(i / scaleRate));
                texture.SetPixel(i, j, src.GetPixel(srcX, srcY));
            }
        }
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// Countdown text of whole seconds as minutes and seconds, e.g. 180 gives "03:00".
    /// </summary>
    public static string GetTimeString(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
    }

    /// <summary>
    /// Rough seconds needed to read a text: a quarter second per Chinese character and a
    /// fifteenth per other character (about 200 English words a minute).
    /// </summary>
    public static float GetGrossTextReadTime(string text)
    {
        float seconds = 0f;
        foreach (char c in text)
        {
            seconds += c > 0x2E80 ? 0.25f : 1f / 15f;
        }
        return seconds;
    }
}
