/*
 * Sizes a tutorial arrow's UI parts from the board scale and keeps the text box tall enough for
 * its text. initialize computes a scale factor once, and setText and Update reuse it to pad the
 * content height.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialArrow : MonoBehaviour
{
    public Text m_text = null;

    public RectTransform m_arrow = null;
    public RectTransform m_content = null;

    public RectTransform m_blackTop = null;
    public RectTransform m_whiteTop = null;
    public RectTransform m_image = null;
    public RectTransform m_whiteBottom = null;
    public RectTransform m_blackBottom = null;

    private float m_scaleFactor = 1f;

    public void initialize()
    {
        var contentWidth = 2f * ApplicationManager.ms_metersToPixels;
        // Content is two meters wide in pixels, and the scale never drops below 1. At 100 pixels
        // per meter the width is 200, the scale about 1.67, the arrow about 40 square and the font
        // size 23.
        m_scaleFactor = Mathf.Max(1f, contentWidth / 120f);

        m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentWidth);

        m_arrow.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 24f * m_scaleFactor);
        m_arrow.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 24f * m_scaleFactor);

        m_blackTop.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 2f * m_scaleFactor);

        m_whiteTop.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 10f * m_scaleFactor);
        m_whiteTop.anchoredPosition = new Vector2(0f, -5f * m_scaleFactor);

        m_image.offsetMax = new Vector2(0f, -15f * m_scaleFactor);
        m_image.offsetMin = new Vector2(0f, 15f * m_scaleFactor);

        m_whiteBottom.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 10f * m_scaleFactor);
        m_whiteBottom.anchoredPosition = new Vector2(0f, 5f * m_scaleFactor);

        m_blackBottom.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 2f * m_scaleFactor);

        m_text.fontSize = (int)Mathf.Floor(m_scaleFactor * 14f);
    }

    public void setText(string text)
    {
        m_text.text = text;
        // Height is the text height plus 30 times the scale, which equals the two 15-times-scale
        // insets m_image gets at top and bottom.
        m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_text.rectTransform.rect.height + 30f * m_scaleFactor);
    }

    public void setContentOffset(float offset)
    {
        // Offset is in meters and moves the content sideways only.
        m_content.anchoredPosition = new Vector2(ApplicationManager.ms_metersToPixels * offset, 0);
    }

    private void Update()
    {
        m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_text.rectTransform.rect.height + 30f * m_scaleFactor);
    }
}
