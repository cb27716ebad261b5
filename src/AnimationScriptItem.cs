/*
 * Swaps the Image between the on and off sprites from AnimationScriptBase and tints the text to
 * match. startAnimation runs a coroutine that flips the state immediately and then once per
 * interval; a second start replaces the running blink. stopAnimation ends the blink and leaves the
 * item off.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A meter, label or menu item that switches between its on and off sprite and text colour, and
/// blinks every interval while animated.
/// </summary>
public class AnimationScriptItem : AnimationScriptBase {

    Coroutine blinkCoroutine;

    public override void startAnimation(){
        if(blinkCoroutine != null){
            StopCoroutine(blinkCoroutine);
        }
        blinkCoroutine = StartCoroutine(blink());
    }

    public override void stopAnimation(){
        if(blinkCoroutine != null){
            StopCoroutine(blinkCoroutine);
        }
        setOffState();
    }

    IEnumerator blink(){
        while (true){
            if(on){
                setOffState();
            } else {
                setOnState();
            }
            yield return new WaitForSeconds(interval);
        }
    }

    public override void setOnState(){
        setState(true, onDefault, onTextRGB);
    }

    public override void setOffState(){
        setState(false, offDefault, offTextRGB);
    }

    void setState(bool state, Sprite sprite, Color textColor){
        // Fetched here as well because setOnState or setOffState can run before Start has set
        // image.
        if(image == null){
            image = GetComponent<Image>();
        }
        image.sprite = sprite;
        if(changeTextColor && textComponent != null){
            textComponent.color = textColor;
        }
        on = state;
    }
}
