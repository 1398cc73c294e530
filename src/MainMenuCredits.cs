/*
 * Draws scrolling credits off screen. A camera that renders only layer 20 draws into a
 * RenderTexture, and a sprite at the screen centre displays that texture. Awake stacks the logos
 * and one text per key of the "credits" localization table downward under a parent object.
 * m_MaxPositionY holds the running, negative y of the next item. DoUpdate moves the parent up and
 * wraps it back to 0 once it has passed the whole stack. The OK button pops the screen, and
 * OnDestroy frees the texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenuCredits : Screen
{
    public float ScrollSpeed;
    public Vector2 Size;
    public Texture Logo1;
    public Texture Logo2;
    [SerializeField]private Texture m_gameLogoTextureCE;
    [SerializeField]private Texture m_gameLogoTexture;
    public Font MainFont;
    public Button ButtonOk;

    private Sprite m_RenderSprite;
    private RenderTexture m_RenderTexture;
    private GameObject m_ScrolledObject;
    private float m_MaxPositionY;

    public MainMenuCredits()
        : base()
    {
    }

    public override void Awake()
    {
        base.Awake();

        var backSprite = this.GetObject<Sprite>("back_sprite", false);

        if (backSprite != null)
        {
            backSprite.PlayVideo(true);
        }

        //Координаты RenderTextrue в пикселях
        m_RenderTexture = new RenderTexture((int)Size.x, (int)Size.y, 24);

        //Спрайт для отображения результата рендера
        m_RenderSprite = Sprite.Create("RenderSprite", ShaderHelper.Find("Sprites/Normal"), m_RenderTexture);
        m_RenderSprite.HotSpotToCenter();
        m_RenderSprite.transform.parent = this.gameObject.transform;
        m_RenderSprite.transform.position = new Vector3(0f, 0f, -99f);

        //Камера для рендера элементов
        var camera = this.gameObject.AddComponent<Camera>();
        camera.orthographic = true;
        // Half of Size.y as orthographic size maps one world unit to one texture pixel vertically.
        camera.orthographicSize = Size.y / 2f;
        // The camera is centred on (512, 384) and placed at z -10000, so with far at 1000 it sees
        // items at z -9995.
        camera.transform.position = new Vector3(512f, 384f, -10000f);
        camera.far = 1000f;
        camera.clearFlags = CameraClearFlags.SolidColor;
        // Only layer 20 is drawn, and every scrolled item is moved to that layer. Depth -2 and the
        // target texture keep this view off the screen itself.
        camera.cullingMask = 1 << 20;
        camera.depth = -2f;
        camera.targetTexture = m_RenderTexture;
        camera.rect = new Rect(0f, 0f, 1f, 1f);

        //Объект-родитель для движущихся элементов
        m_ScrolledObject = new GameObject("ScrolledArea");
        m_ScrolledObject.transform.parent = this.gameObject.transform;
        // The parent starts at y 0, and DoUpdate raises this y so the stacked items come into the
        // camera's view.
        m_ScrolledObject.transform.position = new Vector3(512f, 0f, -9985f);
        m_ScrolledObject.layer = 20;
        m_ScrolledObject.AddComponent<GameElement>();

        m_MaxPositionY = 0f;
        
        if (Logo2 != null)
        {
            //Логотипы
            var sprite = Sprite.Create("Logo2", null, Logo2);
            sprite.HotSpotToCenter();
            sprite.AttachTo(m_ScrolledObject);
            sprite.transform.position = new Vector3(512f, m_MaxPositionY, -9995f);
            sprite.gameObject.layer = 20;
            // Each item lowers the next slot by its height plus a 10-unit gap.
            m_MaxPositionY -= sprite.renderer.bounds.size.y + 10f;
        }

        // In the collector's edition the CE logo replaces the standard one, if it is assigned.
        if (App.COLLECTORS_EDITION && m_gameLogoTextureCE)
        {
            m_gameLogoTexture = m_gameLogoTextureCE;
        }

        if (m_gameLogoTexture != null)
        {
            //Логотип игры
            var gameLogoSprite = Sprite.Create("Logo3", null, m_gameLogoTexture);
            gameLogoSprite.HotSpotToCenter();
            gameLogoSprite.AttachTo(m_ScrolledObject);
            gameLogoSprite.transform.position = new Vector3(512f, m_MaxPositionY, -9995f);
            gameLogoSprite.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
            gameLogoSprite.gameObject.layer = 20;
            // Only half the logo's height is subtracted, unlike the other items.
            m_MaxPositionY -= gameLogoSprite.renderer.bounds.size.y / 2f + 10f;
        }
        
        m_MaxPositionY -= 25f;
        
        //Создадим тексты для таблицы титров на основе таблицы локализации
        Dictionary<string, string>.KeyCollection creditsStrings = Localization.TableKeys("credits");
        foreach (string title in creditsStrings)
        {
            LocalizedText localTextComponent = LocalizedText.Create(title, "credits");
            localTextComponent.AttachTo(m_ScrolledObject);
            localTextComponent.transform.localScale = new Vector3(10f, 10f, 1f);
            TextMesh textMeshComponent = localTextComponent.GetComponent<TextMesh>();
            textMeshComponent.font = MainFont;
            textMeshComponent.lineSpacing = 1;
            textMeshComponent.renderer.sharedMaterial = MainFont.material;
            textMeshComponent.AlignWords(367);
            textMeshComponent.alignment = TextAlignment.Center;
            textMeshComponent.anchor = TextAnchor.UpperCenter;

            //Заголовки подсвечиваем желтым цветом
            if (title.Contains("title"))
            {
                textMeshComponent.renderer.material.color = Color.yellow;
                m_MaxPositionY -= 20;
            }
            // With the UpperCenter anchor this y is the text's top edge, so the block hangs below
            // the current slot.
            textMeshComponent.transform.position = new Vector3(512f, m_MaxPositionY, -9995f);
            localTextComponent.gameObject.layer = 20;
            m_MaxPositionY -= textMeshComponent.renderer.bounds.size.y + 10f;
        }
        
        ButtonOk.onMouseClick += p =>
        {
            if (m_screenStack != null)
                m_screenStack.Pop(this);
            ButtonOk.ignoreMouse = true;
        };
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        //Обновим положение титров
        if (m_ScrolledObject != null)
        {
            // ScrollSpeed is in units per second, scaled by the frame time.
            float addY = timeDelta * ScrollSpeed;
            m_ScrolledObject.transform.position += new Vector3(0f, addY, 0f);
        }
        
        //Вернем на место
        if (m_ScrolledObject.transform.position.y > Mathf.Abs(m_MaxPositionY - Size.y * 1.3f))
        {
            Vector3 transformPosition = m_ScrolledObject.transform.position;
            transformPosition.y = 0;
            m_ScrolledObject.transform.position = transformPosition;
        }
    }

    void OnDestroy()
    {
        // The render texture is made for each visit, so it is released with the screen.
        Destroy(m_RenderTexture);
    }
}
