using UnityEngine;

public class FOW : MonoBehaviour
{
    public Texture2D texSpot;
    public Vector2 logMaskSize;
    public RGSpriteBase image;

    Texture2D _texMask;

    bool[,] _logMask; // Логическая карта тумана
    bool _changed = false; // Были ли произведённые в тумане изменения

    void Awake()
    {
        // Выделение памяти под логическую карту
        _logMask = new bool[(int)logMaskSize.x, (int)logMaskSize.y];
        // Создание текстуры для хранения карты тумана
        _texMask = new Texture2D(128, 64, TextureFormat.ARGB32, false, false);
        _texMask.name = "FOW Mask texture1";
        _texMask.hideFlags = HideFlags.HideAndDontSave;
        _texMask.filterMode = FilterMode.Bilinear;
        // Отдача текстуры тумана войны шейдеру через материал
        renderer.material.SetTexture("_FOWMaskTex", _texMask);

        // Starts fully fogged, so only cells cleared later show through.
        BefogAll();
    }

    public void BefogAll()
    {
        // Заполняем карту тумана чёрным цветом и
        // одновременно заполняем всю логическую карту нулями
        for (int x = 0; x < logMaskSize.x; x++)
            for (int y = 0; y < logMaskSize.y; y++) _logMask[x, y] = false;

        Color[] colors = _texMask.GetPixels();
        // The fogged base is dark grey rather than pure black, and spot colors are added on top of
        // it.
        for (int i = 0; i < colors.Length; i++) colors[i] = new Color(0.08f, 0.08f, 0.08f, 1);
        // Пакуем изменения в текстуру
        _texMask.SetPixels(colors);
        _texMask.Apply();
        _changed = false;
    }

    // x, y - координаты
    public void ClearFogAtPosition(float x, float y)
    {
        // Positions are relative to the image center. With logMaskSize.x 32 and image width 640, x
        // = -320 gives mapX 0 and x = 0 gives 16. x and y must stay inside the image.
        float _logToImgWidth = logMaskSize.x / image.width;
        float _logToImgHeight = logMaskSize.y / image.height;
        int mapX = Mathf.RoundToInt(x * _logToImgWidth + (logMaskSize.x / 2));
        int mapY = Mathf.RoundToInt(y * _logToImgHeight + (logMaskSize.y / 2));

        // Если эта точка логической карты ещё не содержит информации
        if (_logMask[mapX, mapY] == false)
        {
            // То пометка точки, указывающая на то, что тумана в ней больше нет
            _logMask[mapX, mapY] = true;
            // Вычисляем координаты для спрайта по размеру текстуры тумана
            int imgX = Mathf.RoundToInt(mapX * _texMask.width / (float)logMaskSize.x) - (texSpot.width / 2);
            // This is the pixel origin that centers the spot on the cell. The 128x64 texture and
            // the logical grid may differ in size.
            int imgY = Mathf.RoundToInt(mapY * _texMask.height / (float)logMaskSize.y) - (texSpot.height / 2);
            // Получаем пиксели области тумана под спрайтом и копируем их в массив
            Color[] colors = _texMask.GetPixels(imgX, imgY, texSpot.width, texSpot.height);
            // Получаем пиксели спрайта осветления
            Color[] colSpot = texSpot.GetPixels();
            // Складываем цвета тумана и осветления
            for (int i = 0; i < colors.Length; i++) colors[i] += colSpot[i];

            // Nothing is uploaded to the GPU yet. ApplyChanges does one Apply for all cells
            // cleared so far.
            _texMask.SetPixels(imgX, imgY, texSpot.width, texSpot.height, colors);
            _changed = true;
        }
    }

    public void ApplyChanges()
    {
        // Если тумана были произведены изменения
        if (_changed)
        {
            // Изменения уже были произведены, 
            // повторно к текстуре тумана применять их не нужно
            _changed = false;
            // Пакуем измененную текстуру тумана
            _texMask.Apply();
        }
    }

}
