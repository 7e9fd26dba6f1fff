/*
 * Shows a fading image-and-text popup with a sound each time the main player's movement reports a
 * near miss, and clears it when the player stops being alive. Start wires both subscriptions and
 * then hides the popup. Display replaces the one DOTween sequence kept in a field, and Hide kills
 * that sequence and sets both alphas to zero.
 */
using DG.Tweening;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIHUDNearMissPopupPanel : MonoBehaviour
{
    [SerializeField]
    private float fadeInTime = 0.1f;
    [SerializeField]
    private float fadeOutTime = 0.25f;
    [SerializeField]
    private float visibilityTime = 0.5f;
    [SerializeField]
    private float visibleDelay = 0.25f;

    [SerializeField]
    private AudioClip audioClip;

    /// <summary>
    /// Image and AudioSource come from this object and Text from it or a child; Awake has to fill
    /// these before Start's Hide uses them.
    /// </summary>
    private Image image;
    private Text text;
    private Sequence sequence;
    private AudioSource audioSource;

    protected void Awake()
    {
        image = GetComponent<Image>();
        text = GetComponentInChildren<Text>();
        audioSource = GetComponent<AudioSource>();
    }

    //####### MonoBehaviour #######//
    protected void Start()
    {
        MainPlayer.Instance.Movement.NearMissObservable.Subscribe(_ =>
        {
            Display();
        });

        MainPlayer.Instance.IsAlive.Where(value => value == false).Subscribe(_ =>
        {
            Hide();
        });

        Hide();
    }

    private void Display()
    {
        // The previous popup's sequence is killed first, so Hide stops the only one running.
        if (sequence != null)
            sequence.Kill();

        // With the default fields the timeline is a 0.25 s wait, 0.1 s fade in, 0.5 s fully
        // visible and 0.25 s fade out, 1.1 s in all; the sound plays at once, before the delay
        // ends.
        sequence = DOTween.Sequence()
                          .AppendInterval(visibleDelay)
                          .Append(image.DOFade(1, fadeInTime))
                          .Join(text.DOFade(1, fadeInTime))
                          .AppendInterval(visibilityTime)
                          .Append(image.DOFade(0, fadeOutTime))
                          .Join(text.DOFade(0, fadeOutTime));

        audioSource.Play();
    }

    private void Hide()
    {
        if (sequence != null)
            sequence.Kill();

        // The image is forced to transparent white, while the text keeps its own RGB and only
        // loses alpha.
        image.color = new Color(1, 1, 1, 0);
        text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
    }
}
