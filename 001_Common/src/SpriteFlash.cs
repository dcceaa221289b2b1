/*
 * Pulsing glow effect. At start it builds a white, radially faded copy of go's sprite and puts it
 * on this object's Image. Then, every frame, it grows and shrinks the object's scale and ties the
 * Image's alpha to that scale. Scale moves between its starting value and that value plus
 * _expansionValue, by _expansionSpeed per frame. With isBigOnly it snaps back to the start instead
 * of shrinking. isReverse inverts the alpha, so the glow fades as it grows.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteFlash : MonoBehaviour
{
	public float _expansionValue= 0.2f;
	public float _expansionSpeed = 0.01f;

	private Vector2 MinScale = Vector2.zero;
	private Vector2 MaxScale = Vector2.zero;
	public float alpha = 0.1f;

	private bool isSmall = false;

	private Texture2D tex2d;

	[SerializeField]
	private GameObject go;

    public bool isReverse = false;
	public bool isBigOnly = false;

	private Image img;
	private float difference;

	private void Awake()
	{
		// Uses this object's Image, adding one if there is none.
		Image _img = this.gameObject.GetComponent<Image>() ?? this.gameObject.AddComponent<Image>();
		img = _img;
	}

    // Use this for initialization
    private void Start()
	{

		MinScale = this.transform.localScale;
		MaxScale = new Vector2(MinScale.x + _expansionValue, MinScale.y + _expansionValue);
		// Equals _expansionValue and is used in TapLabelMove to turn scale into an alpha between 0
		// and 1.
		difference = MaxScale.x - MinScale.x;
		SpriteCTR_Init();
    }

	// Update is called once per frame
	private void Update()
	{
		TapLabelMove();
	}

    private void SpriteCTR_Init()
    {
		Sprite spr = go.GetComponent<Image>().sprite;

        tex2d = spr.texture;
		// GetPixels needs a readable texture. It returns rows from bottom to top, left to right,
		// which is the order the x/y loops and the index i follow.
		Color[]	pix = tex2d.GetPixels();

		//　テクスチャの中心座標
		Vector2 center = new Vector2(tex2d.width / 2f, tex2d.height / 2f);
        int i = 0;
        for (int y = 0; y < tex2d.height; y++)
        {
            for (int x = 0; x < tex2d.width; x++)
            {
                // 不透明かどうか
                if (pix[i].a == 1)
                {
                    // 白色に変更
                    pix[i] = Color.white;
                }

                // 透明度が0じゃないかを確認
                if (pix[i].a != 0)
                {
                    // 画像の中心座標をピクセル単位で求める
                    Vector2 sa = new Vector2(x, y);
                    sa = sa - center;
                    // Distance from the center divided by half the height, minus 0.3, capped at 1,
                    // and alpha becomes 1 minus that. Example: on a 100×100 texture, pixel (50,80)
                    // gives 30/50 − 0.3 = 0.3, so alpha is 0.7. Pixels 65 or more from the center
                    // get alpha 0.
                    float dis = sa.magnitude / center.y - 0.3f;
                    if (dis >= 1)
                    {
                        dis = 1;
                    }
                    pix[i].a = (1.0f - dis);
                }
                // ピクセルのカウントを進める
                i++;
            }
        }

		// Works on a copy of the texture so the original asset's pixels are left unchanged.
		Texture2D newTex = GameObject.Instantiate(tex2d);
		newTex.SetPixels(pix);
		newTex.Apply();

		Sprite newSprite = Sprite.Create(newTex, spr.rect, new Vector2(0.5f, 0.5f), spr.pixelsPerUnit);
		GetComponent<Image>().sprite = newSprite;
	}

	private void TapLabelMove()
	{
		Vector2 scale = this.transform.localScale;
		Color color = img.color;

		// Direction flips once scale passes MaxScale, and back once it is at or below MinScale.
		// Only x is checked, but both axes move together.
		if(MaxScale.x < scale.x) { isSmall = true; }
		else if(MinScale.x >= scale.x) { isSmall = false; }

		if(!isBigOnly)
		{
			if(!isSmall)
			{
				scale.x += _expansionSpeed;
				scale.y += _expansionSpeed;
			}
			else
			{
				scale.x -= _expansionSpeed;
				scale.y -= _expansionSpeed;
			}
		}
		else
		{
			if (!isSmall)
			{
				scale.x += _expansionSpeed;
				scale.y += _expansionSpeed;
			}
			else
			{
				scale = MinScale;
			}
		}

		if(isReverse)
		{
			// Example: MinScale 1 and _expansionValue 0.2 give a difference of 0.2. At scale 1.1
			// the alpha is 0.5 either way, and at 1.2 it is 0 when reversed and 1 when not.
			color.a = 1.0f - (scale.x - MinScale.x) / difference;
		}
		else
		{
			color.a = (scale.x - MinScale.x) / difference;
		}
		img.color = color;

		this.transform.localScale = scale;
	}
}
