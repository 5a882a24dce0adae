/*
 * Runs a pack-opening sequence: a strip of card views scrolls in loops, slows down, then stops and
 * opens the reward card, which shows the card handed to Play. SetData builds the strip once and
 * routes the scroll animation's event to FinishedCardsScrollAnim. Each event counts one loop, and
 * past half of nCardsScrollCycles it sets a flag that Update reads to decay the scroll speed.
 * After the last loop the reward card plays its open animation and then the shine, and the two
 * actions let the caller react to those steps.
 */
using UnityEngine;
using System.Collections.Generic;

public class HirePackContent : MonoHelper {
    
    public SpriteText textDescription;
    public GameObject pvtCards;
    public float animHirePackContentSpeed = 0.2f;
    public float animHirePackContentCardsSpeed = 0.4f;
    public int nCardsScrollCycles = 10;
    private int _nCardsScrollCycles;
    
    private bool _slowdownCardScrollAnim;
    private AnimationState _asCardScroll;
    
    List<CardGangsterView> _list = new List<CardGangsterView>();
    public System.Action<CardGangster> actionAnimShineStarted;
    public System.Action<CardGangster> actionAnimRotateFinished;
    private CardGangsterView _rewardCardView;
    
    
    public void SetData(DataPack data) {
        textDescription.Text = Zenmetor.Localization.Strings.GetString(data.description);
        transform.localPosition = Vector3.zero;
        pvtCards.GetComponent<AnimEventCatcher>().actionEvent1 = FinishedCardsScrollAnim;
        if (_list.Count == 0) {
            float offset = 0;
            // make a list with dummy card gangsters to scroll through
            int num = 12;
            for (int x = 0; x < num; x++) {
                CardGangsterView cardView = CreatePrefab<CardGangsterView>("CardGangsterView", pvtCards.transform);
                cardView.SetData((CardGangster)null);
                cardView.transform.Translate(offset, 0, 0);
                offset += cardView.GetWidth();
                _list.Add(cardView);            
                
                // The reward view is picked during the build, once x reaches num / 2 + 1; with num
                // = 12 that is x = 7, and it takes _list[6], the seventh card.
                if (x == num / 2 + 1) {
                    _rewardCardView = _list[num / 2];
                }
            }
        }
    }
    
    public void Play(CardGangster card) {
        AnimationState anim = animation["AnimHirePackContent"];
        anim.speed = animHirePackContentSpeed;
        animation.Play();
        foreach (CardGangsterView cardView in _list) {
            cardView.SetSide(false);
        }
        _rewardCardView.SetData(card);
        AudioManager.Play("SoundPackBuy");
    }
    
    void StartCardsScrollAnim() {
        _nCardsScrollCycles = 0;
        _asCardScroll = pvtCards.animation["AnimHirePackContentCards"];
        _asCardScroll.speed = animHirePackContentCardsSpeed;
        pvtCards.animation.Play();
        _slowdownCardScrollAnim = false;
    }
    
    void FinishedCardsScrollAnim() {
        _nCardsScrollCycles++;
        // With nCardsScrollCycles = 10, events 6 to 10 exceed 10 / 2 = 5 and turn on the slowdown,
        // and the 11th exceeds 10 and stops the strip.
        if (_nCardsScrollCycles > nCardsScrollCycles) {
            pvtCards.animation.Stop();
            _rewardCardView.PlayAnim("AnimCardOpen", StartCardShine);
        } else if (_nCardsScrollCycles > nCardsScrollCycles / 2) {
            _slowdownCardScrollAnim = true;
        }
    }
    
    void StartCardShine(CardGangster card) {
        AudioManager.Play("SoundFlash");
        _rewardCardView.PlayShineAnim("FX/Card/CardUnlockFxPrefab", actionAnimRotateFinished);
        if (actionAnimShineStarted != null)
            actionAnimShineStarted(card);
    }
    
    void Update() {
        if (_slowdownCardScrollAnim && _asCardScroll != null) {
            // slow down by inching closer to zero, closer and closer over time
            float c = Mathf.Clamp01(1.0f - Time.deltaTime);
            _asCardScroll.speed = Mathf.Clamp(_asCardScroll.speed * c, 0.1f, 1.0f);
        }          
    }    
}
