/*
 * Makes a UI Text that does not fit its rect scroll inside a mask created at runtime.
 * BeginTextSetup runs from Start when m_autoSetup is set, or is called by other code; it records
 * the text's rect and any LayoutElement sizes and removes those elements, then Setup measures the
 * text's preferred size. If the text overflows, Setup inserts a masked holder in the text's place
 * and arranges either a horizontal ticker that slides back and forth or a vertical ticker that
 * loops the text and a copy upward. Update pauses between passes, drives the chosen scroll, and
 * disables the component when nothing needs scrolling. RecaculateTextSizeAfterTextChange
 * re-measures horizontal tickers after the text changes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_AutoTextFormatter : MonoBehaviour
{
    /// <summary>
    /// Optional second Text used only by the vertical ticker; one is created when none is assigned,
    /// and any LayoutElement on it is destroyed along with the main one.
    /// </summary>
    public Text m_textCopy;

    private Text m_text;

    public bool m_autoSetup = true;

    /// <summary>
    /// Mask holder created by Setup; its rect size is the visible window that all scroll positions
    /// are measured against.
    /// </summary>
    private RectTransform m_maskTransform;
    private LayoutElement m_maskLayoutElement;

    /// <summary>
    /// Local position before any change, restored by RecaculateTextSizeAfterTextChange when no mask
    /// was ever created.
    /// </summary>
    private Vector3 m_originalPos;

    /// <summary>
    /// The two texts the vertical ticker moves; filled only in the vertical branch of Setup.
    /// </summary>
    Text[] m_texts = new Text[2];

    public enum TickerType
    {
        Horizontal,
        Vertical
    };

    /// <summary>
    /// Size the text must fit within, taken from its rect or, for width, from a saved preferred
    /// width.
    /// </summary>
    private RectTransform m_targetRect;
    private float m_targetWidth;
    private float m_targetHeight;

    private bool m_hasSetup = false;

    private LayoutElement m_layoutElement;
    private LayoutElement m_copyLayoutElement;

    private bool m_shouldTicker = false;

    private Mask m_mask;

    /// <summary>
    /// The scene's scController, used only as a host to run MaskBugFixer; without one that step is
    /// skipped.
    /// </summary>
    private scController m_unityMaskBugFixerComponent;

    /// <summary>
    /// Sets only the horizontal speed in units per second; the vertical ticker uses
    /// m_verticalScrollSpeed.
    /// </summary>
    public float ScrollSpeed
    {
        set
        {
            m_scrollSpeed = value;
        }
    }

    public TickerType m_tickerType = TickerType.Horizontal;

    /// <summary>
    /// Sizes copied from the text's LayoutElement before it is destroyed. They later size the mask
    /// or a replacement LayoutElement, and zero means not set.
    /// </summary>
    bool m_hadLayoutElement = false;
    float m_elementOriginalPreferredWidth;
    float m_elementOriginalMinWidth;
    float m_elementOriginalPreferredHeight;

    /// <summary>
    /// Preferred sizes measured in Setup or on a text change and reused by every position helper,
    /// so they must match the current text.
    /// </summary>
    float m_cachedPrefWidth;
    float m_cachedPrefHeight;

    float m_scrollSpeed = 100.0f;
    float m_verticalScrollSpeed = 85.0f;
    float m_scrollPadding = 10;

    /// <summary>
    /// Overwritten from LocalisationSystem.m_RightToLeft before any ticker uses it; when true, the
    /// horizontal ticker starts at the text's right end and first moves right.
    /// </summary>
    private bool m_rightToLeftLanguage = true;

    /// <summary>
    /// The component starts out waiting, so scrolling begins only after m_waitMaxTime seconds, and
    /// it waits again at each horizontal reversal.
    /// </summary>
    bool m_waiting = true;
    float m_waitTime = 0;
    float m_waitMaxTime = 1.5f;

    /// <summary>
    /// Scratch vector shared by Setup and the scroll methods; each use sets it before reading.
    /// </summary>
    Vector2 workVector = new Vector2();

    bool m_moveLeft = true;

    /// <summary>
    /// Units added beyond each edge by GetAlignmentPosition, so a reversal happens slightly past
    /// the mask edge.
    /// </summary>
    float padding = 3;

    void Awake()
    {
        m_unityMaskBugFixerComponent = FindObjectOfType<scController>();
    }

    // Use this for initialization
    void Start()
    {
        if (m_autoSetup)
        {
            BeginTextSetup();
        }
    }

    public void BeginTextSetup()
    {
        // Searches this object first and then its children, including inactive ones, so the Text
        // may sit on this object or below it.
        m_text = GetComponentInChildren<Text>(true);

        m_originalPos = m_text.transform.localPosition;

        m_targetRect = m_text.GetComponent<RectTransform>();
        m_targetWidth = m_text.GetComponent<RectTransform>().rect.width;
        m_targetHeight = m_text.GetComponent<RectTransform>().rect.height;

        m_layoutElement = m_text.GetComponent<LayoutElement>();

        // A value of -1 on LayoutElement means unset, so only set sizes are saved.
        if (m_layoutElement != null)
        {
            m_hadLayoutElement = true;

            if (m_layoutElement.preferredWidth != -1)
                m_elementOriginalPreferredWidth = m_layoutElement.preferredWidth;

            if (m_layoutElement.minWidth != -1)
            {
                m_elementOriginalMinWidth = m_layoutElement.minWidth;
                // With a minimum width but a zero preferred width, the minimum is used as the
                // preferred width.
                if (m_layoutElement.preferredWidth == 0)
                    m_layoutElement.preferredWidth = m_elementOriginalMinWidth;
            }

            if (m_layoutElement.preferredHeight != -1)
                m_elementOriginalPreferredHeight = m_layoutElement.preferredHeight;

            // The saved width is only ever assigned values other than -1, so this branch runs
            // whenever a LayoutElement was found. The element is therefore always destroyed,
            // leaving the saved sizes to drive layout.
            if (m_elementOriginalPreferredWidth != -1)
            {
                Destroy(m_layoutElement);
                if (m_textCopy != null)
                {
                    m_copyLayoutElement = m_textCopy.GetComponent<LayoutElement>();
                    if (m_copyLayoutElement != null)
                        Destroy(m_copyLayoutElement);
                }
            }
        }

        Setup();
    }

    void Setup()
    {
        m_hasSetup = true;

        m_targetWidth = m_text.GetComponent<RectTransform>().rect.width;

        // A positive saved preferred width replaces the rect width as the width to fit.
        if (m_hadLayoutElement)
        {
            if (m_elementOriginalPreferredWidth > 0)
            {
                m_targetWidth = m_elementOriginalPreferredWidth;
            }
        }

        m_targetHeight = m_text.GetComponent<RectTransform>().rect.height;
        
        m_cachedPrefWidth = LayoutUtility.GetPreferredWidth(m_text.GetComponent<RectTransform>());
        m_cachedPrefHeight = LayoutUtility.GetPreferredHeight(m_text.GetComponent<RectTransform>());

        bool shouldTicker = false;
        // Single-line overflowing text is judged by width and wrapping text by height; for
        // example, Overflow with a preferred width of 320 and a target of 200 turns the ticker on.
        if (m_text.horizontalOverflow == HorizontalWrapMode.Overflow)
        {
            shouldTicker = m_cachedPrefWidth > m_targetWidth;
        }
        else if (m_text.horizontalOverflow == HorizontalWrapMode.Wrap)
        {
            shouldTicker = m_cachedPrefHeight > m_targetHeight;
        }
        if (shouldTicker)
        {
            m_rightToLeftLanguage = LocalisationSystem.m_RightToLeft;

            m_shouldTicker = true;

            // The holder goes under this object's parent at the text's sibling index, with the
            // text's local position and scale, so it takes the text's place before the text is
            // moved inside it.
            GameObject maskHolder = new GameObject();
            maskHolder.name = "AutoMask_" + m_text.name;
            maskHolder.transform.position = transform.position;
            m_maskTransform = maskHolder.AddComponent<RectTransform>();
            m_mask = maskHolder.AddComponent<Mask>();
            maskHolder.AddComponent<Image>();
            m_maskLayoutElement = maskHolder.AddComponent<LayoutElement>();

            // Mask size prefers the saved LayoutElement sizes and falls back to the rect; for
            // example, a saved width of 0 and a rect 200 wide give a mask 200 wide.
            float preferedwidth = m_elementOriginalPreferredWidth != 0 ? m_elementOriginalPreferredWidth : m_targetWidth;
            float preferedHeight = m_elementOriginalPreferredHeight != 0 ? m_elementOriginalPreferredHeight : m_targetHeight;

            m_maskLayoutElement.minWidth = preferedwidth;
            m_maskLayoutElement.preferredWidth = preferedwidth;
            m_maskLayoutElement.minHeight = preferedHeight;
            m_maskLayoutElement.preferredHeight = preferedHeight;

            RectTransform textRectTransform = (RectTransform)m_text.transform;
            // The Image gives the Mask a graphic to clip with, but it is not drawn itself.
            m_mask.showMaskGraphic = false;

            m_maskTransform.sizeDelta = new Vector2(preferedwidth, preferedHeight);
            m_maskTransform.pivot = textRectTransform.pivot;

            int siblingIndex = m_text.transform.GetSiblingIndex();

            if (transform.parent != null)
            {
                maskHolder.transform.SetParent(transform.parent);
                maskHolder.transform.SetSiblingIndex(siblingIndex);
                maskHolder.transform.localRotation = Quaternion.identity;
            }
            maskHolder.transform.localPosition = m_text.transform.localPosition;
            maskHolder.transform.localScale = m_text.transform.localScale;

            m_text.transform.SetParent(maskHolder.transform);

            if (m_tickerType == TickerType.Vertical)
            {
                // The pause between passes doubles for vertical scrolling, so 1.5 seconds becomes
                // 3.
                m_waitMaxTime *= 2;
                if (m_textCopy != null)
                {
                    m_textCopy.gameObject.SetActive(true);
                }
                else
                {
                    GameObject copyHolder = new GameObject();
                    copyHolder.name = "Scrolling_Copy_" + m_text.gameObject.name;
                    m_textCopy = copyHolder.AddComponent<Text>();
                }

                // Vertical scrolling needs wrapped lines that may grow past the rect's height.
                m_text.horizontalOverflow = HorizontalWrapMode.Wrap;
                m_text.verticalOverflow = VerticalWrapMode.Overflow;

                m_textCopy.transform.SetParent(maskHolder.transform);
                m_textCopy.text = m_text.text;
                m_textCopy.font = m_text.font;
                m_textCopy.fontSize = m_text.fontSize;
                m_textCopy.color = m_text.color;
                m_textCopy.alignment = m_text.alignment;
                m_textCopy.horizontalOverflow = m_text.horizontalOverflow;
                m_textCopy.verticalOverflow = m_text.verticalOverflow;

                RectTransform textRect = (RectTransform)m_textCopy.transform;
                textRect.sizeDelta = m_targetRect.sizeDelta;
                m_textCopy.gameObject.transform.localScale = new Vector3(1, 1, 1);
                m_textCopy.gameObject.transform.localRotation = Quaternion.identity;


                // Re-measured after the wrap modes change. With a preferred height of 300 and a
                // mask height of 100, a top pivot gives y 0 and a middle pivot gives y -100; the
                // copy then sits GetVerticalOffset below it.
                m_cachedPrefHeight = LayoutUtility.GetPreferredHeight(m_text.GetComponent<RectTransform>());
                m_text.transform.localPosition = new Vector3(m_text.transform.localPosition.x, GetRunOffset() - (m_cachedPrefHeight - m_maskTransform.rect.height), m_text.transform.localPosition.z);
                m_textCopy.transform.localPosition = new Vector3(m_text.transform.localPosition.x, m_text.transform.localPosition.y - GetVerticalOffset(), m_text.transform.localPosition.z);

                textRect.anchorMin = textRectTransform.anchorMin;
                textRect.anchorMax = textRectTransform.anchorMax;
                textRect.pivot = textRectTransform.pivot;

                // Both texts grow to their preferred height, so each keeps its full wrapped block
                // while it scrolls.
                ContentSizeFitter copySizeFitter = m_textCopy.gameObject.AddComponent<ContentSizeFitter>();
                copySizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                copySizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

                ContentSizeFitter textSizeFitter = m_text.gameObject.AddComponent<ContentSizeFitter>();
                textSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                textSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

                m_texts[0] = m_text;
                m_texts[1] = m_textCopy;
            }
            else
            {
                m_text.horizontalOverflow = HorizontalWrapMode.Overflow;

                // This object's position is offset by the text's left-edge alignment, and y is
                // zeroed below.
                workVector = transform.localPosition - GetAlignmentPosition();

                // Right-to-left text is shifted left by its overflow so its right end shows first
                // and it scrolls right; for example, a preferred width of 320 in a mask 200 wide
                // moves it 120 units.
                if (m_rightToLeftLanguage)
                {
                    m_moveLeft = false;
                    workVector.x -= m_cachedPrefWidth - m_maskTransform.rect.width;
                }

                workVector.y = 0;

                m_text.transform.localPosition = workVector;

                // Width follows the text's preferred width, so the whole line can slide through
                // the mask.
                ContentSizeFitter textSizeFitter = m_text.gameObject.AddComponent<ContentSizeFitter>();
                textSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

            }
            m_text.transform.localScale = new Vector3(1, 1, 1);

            // Turns the mask object off for the rest of this frame and back on afterwards, via
            // MaskBugFixer.
            if (m_unityMaskBugFixerComponent != null)
                m_unityMaskBugFixerComponent.StartCoroutine(MaskBugFixer());
        }
        else if (m_hadLayoutElement)
        {
            // Without a ticker, the destroyed LayoutElement is replaced by a new one carrying only
            // the saved nonzero widths; the saved height is not restored.
            LayoutElement textLE = m_text.gameObject.AddComponent<LayoutElement>();

            if (m_elementOriginalPreferredWidth != 0)
                textLE.preferredWidth = m_elementOriginalPreferredWidth;
            if (m_elementOriginalMinWidth != 0)
                textLE.minWidth = m_elementOriginalMinWidth;
        }
    }

    public void RecaculateTextSizeAfterTextChange()
    {
        // Re-enables Update, which turns the component off again on its next frame if no ticker is
        // needed.
        enabled = true;
        // Only horizontal tickers are recalculated. The ticker test uses the preferred sizes of
        // the new text, measured first.
        if (m_hasSetup && m_tickerType == TickerType.Horizontal)
        {
            m_cachedPrefWidth = LayoutUtility.GetPreferredWidth(m_text.GetComponent<RectTransform>());
            m_cachedPrefHeight = LayoutUtility.GetPreferredHeight(m_text.GetComponent<RectTransform>());

            bool shouldTicker = false;

            if (m_text.horizontalOverflow == HorizontalWrapMode.Overflow)
            {
                shouldTicker = m_cachedPrefWidth > m_targetWidth;
            }
            else if (m_text.horizontalOverflow == HorizontalWrapMode.Wrap)
            {
                shouldTicker = m_cachedPrefHeight > m_targetHeight;
            }

            m_shouldTicker = shouldTicker;

            if (m_shouldTicker)
            {
                // Mask sizes are reapplied with the same rule as in Setup.
                float preferedwidth = m_elementOriginalPreferredWidth != 0 ? m_elementOriginalPreferredWidth : m_targetWidth;
                float preferedHeight = m_elementOriginalPreferredHeight != 0 ? m_elementOriginalPreferredHeight : m_targetHeight;

                m_maskLayoutElement.minWidth = preferedwidth;
                m_maskLayoutElement.preferredWidth = preferedwidth;
                m_maskLayoutElement.minHeight = preferedHeight;
                m_maskLayoutElement.preferredHeight = preferedHeight;

                // The start position is recomputed as in Setup, including the right-to-left shift
                // for the new width.
                workVector = transform.localPosition - GetAlignmentPosition();

                if (m_rightToLeftLanguage)
                {
                    m_moveLeft = false;
                    workVector.x -= m_cachedPrefWidth - m_maskTransform.rect.width;
                }

                workVector.y = 0;

                m_text.transform.localPosition = workVector;
            }
            else if (m_mask != null)
            {
                m_text.transform.localPosition = Vector3.zero;
            }
            else
            {
                m_text.transform.localPosition = m_originalPos;
            }

        }
    }

    /// <summary>
    /// Keeps the mask object inactive until the end of the current frame, then reactivates it; this
    /// runs on the scController host.
    /// </summary>
    IEnumerator MaskBugFixer()
    {
        m_mask.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
        m_mask.gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_hasSetup)
        {
            if (m_shouldTicker)
            {
                if (!m_waiting)
                {
                    if (m_tickerType == TickerType.Vertical)
                    {
                        VerticalScrollControl();
                    }
                    else if (m_tickerType == TickerType.Horizontal)
                    {
                        HorizontalScrollControl();
                    }
                }
                else
                {
                    // Pause timer: time accumulates until it passes m_waitMaxTime, then resets,
                    // and scrolling resumes. Horizontal passes set m_waiting again at each
                    // reversal, while the vertical ticker never does after its first wait.
                    if (m_waitTime < m_waitMaxTime)
                    {
                        m_waitTime += Time.deltaTime;
                    }
                    else
                    {
                        m_waitTime = 0;
                        m_waiting = false;
                    }
                }
            }
            else
            {
                // Once set up with nothing to scroll, Update stops running until
                // RecaculateTextSizeAfterTextChange enables it.
                enabled = false;
            }
        }
    }


    void VerticalScrollControl()
    {
        for (int i = 0; i < m_texts.Length; i++)
        {
            Text curTxt = m_texts[i];
            RectTransform curRect = (RectTransform)curTxt.transform;

            workVector = curTxt.gameObject.transform.localPosition;

            if (i == 1)
            {
                // The copy follows the main text's x position and colour, so colour changes on the
                // main text carry over.
                workVector.x = m_text.transform.localPosition.x;
                curTxt.color = m_texts[0].color;
            }

            // Both texts rise at 85 units per second.
            workVector.y += m_verticalScrollSpeed * Time.deltaTime;

            curTxt.gameObject.transform.localPosition = workVector;

            float runOffset = GetRunOffset();

            // A text whose y, less the run offset, passes the mask height has left the top, so it
            // is placed one preferred height below the other. For example, a preferred height of
            // 300 with the other text at y -50 puts it at -350, so the two alternate endlessly.
            if (curRect.localPosition.y - runOffset > m_maskTransform.rect.height)
            {
                Text otherText = m_texts[1];
                if (i == 1)
                {
                    otherText = m_texts[0];
                }

                workVector.y = otherText.transform.localPosition.y - m_cachedPrefHeight;

                curTxt.gameObject.transform.localPosition = workVector;
            }
        }
    }


    float GetRunOffset()
    {
        RectTransform textRectTransform = (RectTransform)m_text.transform;
        // This is half the overflow for pivots other than top and the full overflow for a top
        // pivot; for example, a preferred height of 300 in a mask 100 high gives 100, or 200 with
        // pivot y 1.
        float runOffset = (m_cachedPrefHeight - m_maskTransform.rect.height) / 2;

        if (textRectTransform.pivot.y == 1)
        {
            runOffset = m_cachedPrefHeight - m_maskTransform.rect.height;
        }
        return runOffset;
    }

    void HorizontalScrollControl()
    {
        float prefferedTextPos = 0;

        // The reversal checks read the text's position before this frame's step, which is applied
        // at the end.
        workVector = m_text.gameObject.transform.localPosition;

        if (m_moveLeft)
        {
            workVector.x -= m_scrollSpeed * Time.deltaTime;

            // Moving left ends once the right edge plus padding reaches the mask's right side, and
            // moving right ends once the left edge minus padding reaches 0; each reversal starts a
            // new pause.
            prefferedTextPos = GetAlignmentPosition(true).x;
            if (prefferedTextPos <= m_maskTransform.rect.width)
            {
                m_moveLeft = !m_moveLeft;
                m_waiting = true;
            }
        }
        else
        {
            workVector.x += m_scrollSpeed * Time.deltaTime;

            prefferedTextPos = GetAlignmentPosition().x;
            if (prefferedTextPos >= 0)
            {
                m_moveLeft = !m_moveLeft;
                m_waiting = true;
            }
        }

        m_text.gameObject.transform.localPosition = workVector;
    }

    Vector3 GetAlignmentPosition(bool rightAlign = false)
    {
        Vector3 alignmentPosition = Vector3.zero;

        RectTransform textRectTransform = (RectTransform)m_text.transform;

        float prefferedWidth = m_cachedPrefWidth;
        float maskWidth = m_maskTransform.rect.width;

        // The default case is a middle-pivot text and gives its left edge relative to the mask's
        // left; for example, x 0, a preferred width of 320 and a mask of 200 give -60.
        alignmentPosition.x = m_text.transform.localPosition.x - prefferedWidth / 2.0f + maskWidth / 2.0f;

        // Left-pivot texts use their own x, except that a left pivot with only the max anchor at 1
        // adds half the mask width.
        if (textRectTransform.pivot.x == 0 && textRectTransform.anchorMax.x == 1 && textRectTransform.anchorMin.x == 1)
        {
            alignmentPosition.x = m_text.transform.localPosition.x;
        }
        else if (textRectTransform.pivot.x == 0 && textRectTransform.anchorMax.x == 1)
        {
            alignmentPosition.x = m_text.transform.localPosition.x + maskWidth / 2.0f;
        }
        else if (textRectTransform.pivot.x == 0 && textRectTransform.anchorMax.x == 0)
        {
            alignmentPosition.x = m_text.transform.localPosition.x;
        }

        // Right align returns the right edge plus padding and left align returns the left edge
        // minus padding, which is 263 and -63 in the example above.
        if (rightAlign)
        {
            alignmentPosition.x += prefferedWidth + padding;
        }
        else
        {
            alignmentPosition.x -= padding;
        }

        return alignmentPosition;
    }

    /// <summary>
    /// Distance the copy sits below the main text in the vertical ticker.
    /// </summary>
    private float GetVerticalOffset()
    {
        RectTransform textRectTransform = (RectTransform)m_text.transform;

        float maskHeight = m_maskTransform.rect.height;

        //bottom
        float offsetBy = m_cachedPrefHeight;

        //top
        if (textRectTransform.anchorMax.y == 1 && textRectTransform.anchorMin.y == 1)
        {
            // Top anchors add half the mask height; for example, a preferred height of 300 and a
            // mask of 100 give 350.
            offsetBy = m_cachedPrefHeight + maskHeight / 2.0f;
        }
        if (textRectTransform.pivot.y == 0.5f && textRectTransform.anchorMax.y == 0 && textRectTransform.anchorMin.y == 0)
        {
            // Bottom anchors with a middle pivot subtract half the mask height, giving 250 in the
            // same example.
            offsetBy = m_cachedPrefHeight - maskHeight / 2.0f;
        }

        return offsetBy;
    }
}
