/*
 * Shows a banner for the first battle log in a list, with an icon and localized text chosen by the
 * log's type. It then fades a canvas group in and out again. Each call stops the previous pair of
 * fades, which are held in two fields, and starts a new pair from alpha 0.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31.ZestKit;
using Core;
using Messages;
using UnityEngine.UI;

public class BannerManager : Singleton<BannerManager>
{
    [SerializeField]
    private CanvasGroup m_CanvasGroup;
    [SerializeField]
    private Sprite[] m_Icons;
    [SerializeField]
    private Text m_Text;
    [SerializeField]
    private Image m_Image;

    /// <summary>
    /// Holds the fade-in tween; the fade-out tween is chained to it and kept in the next field so
    /// both can be stopped together.
    /// </summary>
    private ITween<float> m_LastTween;
    private ITween<float> m_FadeOutTween;

    public void Show(List<BattleLog> news)
    {
        if (m_LastTween != null)
        {
            // Stopping the previous tweens (the fade-in and the fade-out chained to it) keeps an
            // older fade from fighting the new one over the same alpha.
            m_LastTween.stop(false);
            m_FadeOutTween.stop(false);
        }

        // Only the first entry is shown, and the list must hold at least one, since indexing an
        // empty list throws.
        var log = news[0];

        m_CanvasGroup.alpha = 0f;
        // Types 4, 5 and 6 reuse the icons of types 2, 3 and 1. For example, a log of type 5 shows
        // m_Icons[3], while its text still uses key BANNER_TEXT_5.
        int localType = log.type;

        if (localType == 4)
            localType = 2;

        if (localType == 5)
            localType = 3;

        if (localType == 6)
            localType = 1;

        m_Image.sprite = m_Icons[localType];
        switch (log.type)
        {
            // Only type 0 passes a second format argument, the log's result as a signed currency
            // string.
            case 0:
                m_Text.text = string.Format(Language.Get("BANNER_TEXT_" + log.type), 
                                            log.userName, Utils.Formater.ToSignedCurrency(log.result)); 
                        break;

            default:
                m_Text.text = string.Format(Language.Get("BANNER_TEXT_" + log.type), log.userName);
                break;
        }

        // The fade-out takes alpha to 0 over 1 second. It waits 3.5 seconds before it starts.
        m_FadeOutTween = PropertyTweens.floatPropertyTo(m_CanvasGroup, "alpha", 0, 1)
            .setDelay(3.5f)
                .setEaseType(EaseType.ExpoIn);
        // The fade-in takes alpha to 1 over 2 seconds and then runs the fade-out. Starting this
        // tween alone starts the whole sequence.
        m_LastTween = PropertyTweens.floatPropertyTo(m_CanvasGroup, "alpha", 1, 2)
            .setEaseType(EaseType.ExpoOut)
                .setNextTween(m_FadeOutTween);

        m_LastTween.start();
    }
}
