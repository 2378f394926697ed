using UnityEngine;
using UnityEngine.UI;


public class MiniMap : MonoBehaviour
{
    //play field transform
    public Transform miniMapImageTransform;
    public Texture2D brushTexture;

    public RawImage fogRawImage;
    private Texture2D fogTexture;

    const int fogTextureSize = 512;
    const int brushTextureSize = 64;

    private byte[,] fogBrush;

    private int xPos;
    private int yPos;

    private int lastPlayerX;
    private int lastPlayerY;

    private int currentPlayerX;
    private int currentPlayerY;

    private void Start()
    {
        Init();
    }

    void Update()
    {
        // move the minimap image
        if(DataHolder.Instance.player != null)
        {
            // A scale of -4 moves the map opposite to the player, keeping the player centred, at 4
            // UI units per world unit.
            miniMapImageTransform.localPosition = DataHolder.Instance.player.transform.position * -4.0f;

            // store the current player position in pixels
            currentPlayerX = (int)(DataHolder.Instance.player.transform.position.x * 2.0f);
            currentPlayerY = (int)(DataHolder.Instance.player.transform.position.y * 2.0f);

            // have I moved?
            if (currentPlayerX != lastPlayerX || currentPlayerY != lastPlayerY)
            {
                // paint it black!
                PaintOnFog(currentPlayerX, currentPlayerY);
                // and keep track
                lastPlayerX = currentPlayerX;
                lastPlayerY = currentPlayerY;
            }
        }
    }

    // access the fog image
    public void PaintOnFog(int posX, int posY)
    {
        Texture2D tex2d = fogRawImage.texture as Texture2D;
        Color32[] pixels32 = tex2d.GetPixels32();

        PaintWithBrush(pixels32, posX, posY);
        tex2d.SetPixels32(pixels32);
        tex2d.Apply();
    }

    public void Init()
    {
        // create a new texture for the fog image
        fogTexture = new Texture2D(fogTextureSize, fogTextureSize);
        fogTexture.filterMode = FilterMode.Point;

        // fill it up with a dark color
        Color32[] colors = fogTexture.GetPixels32();

        for (int x = 0; x < fogTextureSize; x++)
        {
            for (int y = 0; y < fogTextureSize; y++)
            {
                // Opaque dark fog everywhere; painting only lowers alpha.
                colors[(y * fogTextureSize) + x] = new Color32(26, 26, 26, 255);
            }
        }
        fogTexture.SetPixels32(colors);
        fogTexture.Apply();

        //assign fog image
        fogRawImage.texture = fogTexture;

        // create brush cache since I will be using it all the time
        colors = brushTexture.GetPixels32();
        // Only the brush alpha is kept, indexed [x, y], and the brush texture has to be 64x64.
        fogBrush = new byte[brushTextureSize, brushTextureSize];
        for (int y = 0; y < brushTextureSize; y++)
        {
            for (int x = 0; x < brushTextureSize; x++)
            {
                fogBrush[x, y] = colors[(y * brushTextureSize) + x].a;
            }
        }
    }

    private void PaintWithBrush(Color32[] pixels, int posX, int posY)
    {
        //figure out the position
        xPos = posX - (brushTextureSize / 2);
        yPos = posY - (brushTextureSize / 2);

        //for performance sake, I will iterate the brush and not the values
        for (int y = 0; y < brushTextureSize; y++)
        {
            for (int x = 0; x < brushTextureSize; x++)
            {
                //make sure the xPox+x is in bounds
                if (xPos + x >= 0 && xPos + x < fogTextureSize && yPos + y >= 0 && yPos + y < fogTextureSize)
                {
                    //lower the fog alpha down to the brush transparency
                    if (pixels[((yPos + y) * fogTextureSize) + xPos + x].a > fogBrush[x, y])
                    {
                        pixels[((yPos + y) * fogTextureSize) + xPos + x].a = fogBrush[x, y];
                    }
                }
            }
        }
    }
}
