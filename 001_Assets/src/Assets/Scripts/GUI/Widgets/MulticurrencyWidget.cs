/*
 * Lays out one row or column of currency entries under this object, each made of an optional icon,
 * an optional label and a value text. SetValues formats numbers when given them. With the CENTER
 * anchor, it counts the entries that will show and moves the start point so the group is centered
 * on the origin. It then passes each entry to UpdateCurrency, which creates any missing pieces
 * from prefabs, sets the text, places the entry through SetPosition and moves the cursor on.
 * Hidden entries have their pieces destroyed. SetFree reuses the first entry to show a text
 * without an icon.
 */
using UnityEngine;

public class MulticurrencyWidget : MonoBehaviour {
    [System.Serializable]
    public class Currency {
        public AutoSpriteBase iconPrefab;
        public SpriteText textValuePrefab;
        public SpriteText textLabelPrefab;

        [HideInInspector]
        public AutoSpriteBase sprite;
        [HideInInspector]
        public SpriteText textValue;
        [HideInInspector]
        public SpriteText textLabel;
        public string format = "{0}";
    }

    public Currency[] currency;

    public float itemWidth;
    public float itemHeight;
    public float innerSpacing;
    public float itemSpacing;
    public float textScale = 1f;
    public float iconScale = 1f;

    public enum ANCHOR {LEFT_TOP, CENTER}
    public enum ORIENTATION {HORIZONTAL, VERTICAL}
    public enum DISPLAY {NONZERO_ONLY, ALWAYS}
    public enum ALIGNMENT {LEFT, RIGHT, WIDE, CENTER, VCENTER}

    public ALIGNMENT alignment = ALIGNMENT.WIDE;
    public ORIENTATION orientation= ORIENTATION.HORIZONTAL;
    public DISPLAY display = DISPLAY.NONZERO_ONLY;
    public ANCHOR anchor = ANCHOR.LEFT_TOP;
    
    private int _currenciesCount;

    public void SetValues(params float[] currencyValues) {
        string[] vals = new string[currencyValues.Length];
        for (int i = 0; i < currencyValues.Length; ++i) {
            // Each value is formatted with the format of the entry at the same index.
            vals[i] = string.Format(currency[i].format, currencyValues[i]);
        }
        SetValues(vals);
    }

    public void SetValues(params string[] currencyValues) {
        float x = 0;
        float y = 0;
        if (anchor == ANCHOR.CENTER) {
            _currenciesCount = 0;
            for (int i = 0; i < currency.Length; ++i) {
                // Entries without a value get an empty string, which counts as hidden in
                // NONZERO_ONLY mode.
                string val = i < currencyValues.Length ? currencyValues[i] : string.Empty;
                if (display != DISPLAY.NONZERO_ONLY || (val != "+0" && val != "0" && val != string.Empty)) {
                    ++_currenciesCount;
                }
            }

            if (_currenciesCount > 1) {
                if (orientation == ORIENTATION.HORIZONTAL) {
                    // Moves the start back by half the group's span. For example, 3 visible
                    // entries with itemWidth 100 and itemSpacing 20 start at -120, which places
                    // them at -120, 0 and 120.
                    x -= ((_currenciesCount - 1) * (itemWidth + itemSpacing) / 2);
                }
                else {
                    y += ((_currenciesCount - 1) * (itemHeight + itemSpacing) / 2);
                }   
            }            
        }

        for (int i = 0; i < currency.Length; ++i) {
            Currency cur = currency[i];
            string val = i < currencyValues.Length ? currencyValues[i] : string.Empty;
            UpdateCurrency(cur, val, ref x, ref y);           
        }
    }

    public void SetFree(string freeText) {
        Currency cur = currency[0];
        // Starts one slot to the left. In horizontal layout, UpdateCurrency then advances x back
        // to 0, where the text is placed again after the icon is removed.
        float x = -itemWidth - itemSpacing;
        float y = 0;
        // The value "1" is never hidden, so the entry's pieces are created and placed.
        UpdateCurrency(cur, "1", ref x, ref y);
        DestroyImmediate(cur.sprite.gameObject);
        cur.sprite = null;
        cur.textValue.Text=freeText;
        SetPosition(cur.sprite, cur.textLabel, cur.textValue, x, y);
    }

    private void UpdateCurrency(Currency cur, string val, ref float x, ref float y) {
        // An entry is hidden when the display is NONZERO_ONLY and its text is "+0", "0" or empty;
        // hidden entries do not advance the cursor.
        if (display == DISPLAY.ALWAYS || (val != "+0" && val != "0" && val != string.Empty)) {
            if (cur.sprite == null && cur.iconPrefab != null) {
                // Pieces are instantiated only once and kept on the entry; the prefab's size or
                // character size is scaled by iconScale or textScale.
                cur.sprite = (Instantiate(cur.iconPrefab.gameObject) as GameObject).GetComponent<AutoSpriteBase>();
                cur.sprite.SetSize(cur.iconPrefab.width * iconScale, cur.iconPrefab.height * iconScale);
                cur.sprite.gameObject.layer = gameObject.layer;
            }
                
            if (cur.textLabel == null && cur.textLabelPrefab != null) {
                cur.textLabel = (Instantiate(cur.textLabelPrefab.gameObject) as GameObject).GetComponent<SpriteText>();
                cur.textLabel.SetCharacterSize(cur.textLabelPrefab.characterSize * textScale);
                cur.textLabel.gameObject.layer = gameObject.layer;
            }

            if (cur.textValue == null && cur.textValuePrefab != null) {
                cur.textValue = (Instantiate(cur.textValuePrefab.gameObject) as GameObject).GetComponent<SpriteText>();
                cur.textValue.SetCharacterSize(cur.textValuePrefab.characterSize* textScale);
                cur.textValue.gameObject.layer = gameObject.layer;
            }

            if (cur.textValue != null) {
                cur.textValue.Text=val;
                SetPosition(cur.sprite, cur.textLabel, cur.textValue, x, y);
            }

            // Moves the cursor to the next slot; vertical lists grow downward.
            if (orientation == ORIENTATION.HORIZONTAL) {
                x += itemWidth + itemSpacing;
            }
            else {
                y -= itemHeight + itemSpacing;
            }            
        } else {
            // Destroys the pieces of a hidden entry and clears the references, so they are created
            // again if it becomes visible.
            if (cur.sprite != null) {
                DestroyImmediate(cur.sprite.gameObject);
                cur.sprite = null;
            }
            if (cur.textLabel != null) {
                DestroyImmediate(cur.textLabel.gameObject);
                cur.textLabel = null;
            }
            if (cur.textValue != null) {
                DestroyImmediate(cur.textValue.gameObject);
                cur.textValue = null;
            }
        }
    }

    private void SetPosition(AutoSpriteBase sprite, SpriteText textLabel, SpriteText textValue, float x, float y) {
        if (sprite != null) {
            sprite.gameObject.transform.parent = transform;
        }
        if (textLabel != null) {
            textLabel.gameObject.transform.parent = transform;
        }
        textValue.gameObject.transform.parent = transform;

        float spriteX = x;
        float labelX = x;
        float textX = x;
        float spriteY = y;
        float labelY = y;
        float textY = y;

        float spriteWidth = (sprite == null ? 0 : sprite.width);
        float labelWidth = (textLabel == null ? 0 : textLabel.TotalWidth);
        float valueWidth = textValue.TotalWidth;

        // sprite width + label width + space + value width
        float innerWidth = spriteWidth + labelWidth + valueWidth;
        // The inner spacing is counted only when there is both a value and an icon or label. For
        // example, an icon of 20, no label, a value of 50 and spacing 5 give an inner width of 75.
        if (!(spriteWidth == 0 && labelWidth == 0) && valueWidth != 0) {
            innerWidth += innerSpacing;
        }

        float spriteHeight = (sprite == null ? 0 : sprite.height);
        float labelHeight  = (textLabel == null ? 0 : textLabel.BaseHeight);
        float valueHeight = textValue.BaseHeight;
        // The icon or label sits above the value in height; this total is used only by VCENTER.
        float innerHeight = Mathf.Max(spriteHeight, labelHeight) + valueHeight;
        if (!(spriteHeight == 0 && labelHeight == 0) && valueHeight != 0) {
            innerHeight += innerSpacing;
        }

        if (alignment == ALIGNMENT.CENTER) {
            // Positions are treated as centers. With the example above, the icon lands at x-27.5
            // and the value at x+12.5, leaving a 5-unit gap between them.
            spriteX += -innerWidth/2 + spriteWidth/2;
            textX += innerWidth/2 - valueWidth/2;
        }
        else if (alignment == ALIGNMENT.VCENTER) {
            // VCENTER sets positions absolutely, ignoring the x and y cursor, and puts the icon
            // above the label and value.
            spriteX = -labelWidth/2;
            textX = 0;
            spriteY = innerHeight/4;
            labelY = -innerHeight/4;
            textY = -innerHeight/4;
        }
        else {
            if (alignment == ALIGNMENT.LEFT || alignment == ALIGNMENT.WIDE) {
                // LEFT and WIDE put the icon at the left edge of the item's width; RIGHT places it
                // so the icon, label, spacing and value end at the right edge.
                spriteX += -itemWidth/2 + spriteWidth/2;
            }
            else {
                spriteX += +itemWidth/2 - valueWidth - innerSpacing - spriteWidth/2 - labelWidth;
            }

            if (alignment == ALIGNMENT.LEFT) {
                // LEFT puts the value right after the icon, label and spacing; WIDE and RIGHT put
                // it flush with the right edge of the item.
                textX += innerSpacing - itemWidth/2 + spriteWidth + labelWidth + valueWidth/2;
            }
            else {
                textX += itemWidth/2 - valueWidth/2;
            }
        }
        // The label always sits just right of the icon, whatever the alignment.
        labelX = spriteX + spriteWidth/2 + labelWidth/2;

        if (sprite != null) {
            sprite.transform.localPosition = new Vector3(spriteX, spriteY, 0);
        }
        if (textLabel != null) {
            textLabel.transform.localPosition = new Vector3(labelX, labelY, 0);
        }
        textValue.transform.localPosition = new Vector3(textX, textY, 0);
    }
}
