/*
 * Draws a top-down map of WorldGrid.passageMap into this RawImage on every LateUpdate, one pixel
 * per cell. A true cell is floor. A false cell is wall when any of its eight neighbours is true,
 * and background otherwise. The outer one-cell ring is always background. Inside that ring, the
 * player's cell turns green and enemy cells turn red. A new texture is built each frame and the
 * previous one is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Minimap : MonoBehaviour {

    public Color BG_color;
    public Color Floor_color;
    public Color Wall_color;

    private int width, height;
    private WorldGrid WG;
    private RawImage image;
    private PlayerController PC;
    private GameManager GM;

    private void Start() {
        image = GetComponent<RawImage>();
        WG = FindObjectOfType<WorldGrid>();
        GM = FindObjectOfType<GameManager>();
        PC = FindObjectOfType<PlayerController>();
    }

    private void LateUpdate() {
        // Unity's bool check also treats a destroyed player as missing, so a new player is looked
        // up again.
        if (!PC) {
            PC = FindObjectOfType<PlayerController>();
        }
        // With no grid or map, the image keeps the last texture drawn.
        if (WG != null && WG.passageMap != null) {
            width = WG.passageMap.GetLength(0);
            height = WG.passageMap.GetLength(1);

            Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    texture.SetPixel(x, y, GetMapColor(new Vector2(x, y)));
                }
            }
            // Point filtering keeps each cell a sharp square when the small texture is scaled up.
            texture.filterMode = FilterMode.Point;
            texture.Apply();
            // The picture of the frame before is released as this one replaces it.
            if (image.texture) Destroy(image.texture);
            image.texture = texture;
        }
    }

    Color GetMapColor(Vector2 position) {
        Color color = new Color();
        // Skipping the border keeps the x±1 and y±1 neighbour reads in range. For example, with
        // width 10, columns 0 and 9 are always background.
        if (position.x < 1 || position.y < 1 || position.x >= WG.passageMap.GetLength(0) - 1 || position.y >= WG.passageMap.GetLength(1) - 1) {
            color = BG_color;
        } else {
            if (!WG.passageMap[(int)position.x, (int)position.y]) {
                if (WG.passageMap[(int)position.x - 1, (int)position.y] || WG.passageMap[(int)position.x + 1, (int)position.y] || WG.passageMap[(int)position.x, (int)position.y - 1] || WG.passageMap[(int)position.x, (int)position.y + 1]
                    || WG.passageMap[(int)position.x - 1, (int)position.y - 1] || WG.passageMap[(int)position.x + 1, (int)position.y + 1] || WG.passageMap[(int)position.x + 1, (int)position.y - 1] || WG.passageMap[(int)position.x - 1, (int)position.y + 1]) {
                    color = Wall_color;
                } else {
                    color = BG_color;
                }
            } else {
                color = Floor_color;
            }
            // Positions are truncated to int, so an object shows in the cell whose coordinates are
            // its integer parts; the player, while there is one, takes priority over enemies.
            if (PC && (int)PC.transform.position.x == position.x && (int)PC.transform.position.y == position.y) {
                color = Color.green;
            } else {
                // Any mob whose truncated position falls in this cell paints it red.
                foreach (var m in GM.mobsGo) {
                    if ((int)m.transform.position.x == position.x)
                        if ((int)m.transform.position.y == position.y) {
                            color = Color.red;
                        }
                }
            }
        }
        return color;
    }
}
