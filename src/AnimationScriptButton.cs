/*
 * Drives a UI button that switches between an on and an off look, either by swapping its sprite,
 * pressed sprite and text colour at once or, when fadeTest is set, by fading overlay images and
 * the text colour over about 0.3 seconds of fixed steps. startAnimation runs a blinking coroutine
 * that flips the state every interval seconds, either forever or for a set count, and the
 * stopAnimation overloads end it in a chosen state. The two coroutine handles mean only one blink
 * loop and one fade run at a time, since each starter stops the previous one first. The fade path
 * changes the shared on flag only when a fade finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class AnimationScriptButton : AnimationScriptBase {

    /// <summary>
    /// Pressed sprite for the on look; Start copies it into pressedSpriteOn, which setOnState gives
    /// the button.
    /// </summary>
    public Sprite onPressed;
    public Sprite offPressed;
    Button button;
    SpriteState pressedSpriteOn;
    SpriteState pressedSpriteOff;

    /// <summary>
    /// Faded by fade through its alpha and swapped out for overlayImagePressed while the pointer is
    /// down; fade and the pointer handlers use it without a null check.
    /// </summary>
    public Image overlayImage;
    public Image overlayImagePressed;

    RectTransform textComponentRect;

    /// <summary>
    /// Offset taken off the text position on pointer down and added back on pointer up, so the two
    /// calls must be paired or the text drifts.
    /// </summary>
    public float OnclickTextDeltaX;
    public float OnclickTextDeltaY;

    /// <summary>
    /// Selects the fade path (setNewOnState/setNewOffState) in place of the instant sprite swap.
    /// </summary>
    public bool fadeTest;
    public bool reverseColorBehaviour;

    Coroutine startBlinkingCoroutine;

    Coroutine fadeCoroutine;

    public override void Start(){
        base.Start();

        button = GetComponent<Button>();
        if(textComponent != null){
            textComponentRect = textComponent.GetComponent<RectTransform>();
        }

        //SpriteState used when the animation is on
        pressedSpriteOn = new SpriteState();
        pressedSpriteOn.pressedSprite = onPressed;

        //SpriteState used when the animation is off
        pressedSpriteOff = new SpriteState();
        pressedSpriteOff.pressedSprite = offPressed;

        //Overlay images initial states are set based on assuming the default state is OFF
        if (overlayImage != null){
            overlayImage.enabled = true;
        }
        if (overlayImagePressed != null){
            overlayImagePressed.enabled = false;
        }
    }

    /// <summary>
    /// Also stops a running fade, so the first toggle starts from the current on value rather than
    /// racing an unfinished fade. -1 means blink until stopped.
    /// </summary>
    public override void startAnimation(){

        if(startBlinkingCoroutine != null){
            StopCoroutine(startBlinkingCoroutine);
        }
        if(fadeCoroutine != null){
            StopCoroutine(fadeCoroutine);
        }
        startBlinkingCoroutine = StartCoroutine(startBlinking(-1));
    }

    public override void stopAnimation(){

        if(startBlinkingCoroutine != null){
            StopCoroutine(startBlinkingCoroutine);
        }
        if(fadeCoroutine != null){
            StopCoroutine(fadeCoroutine);
        }

        // Without fadeTest an off button needs nothing. With fadeTest, fading off is still needed:
        // the fade coroutine was just stopped, and an interrupted fade-in leaves on false with the
        // overlay partly visible, so this returns its alpha to 0.
        if (on) {
            if(fadeTest){
                setNewOffState();
            } else{
                setOffState();
            }
        }
        else {
            if(fadeTest){
                setNewOffState();
            }
        }
    }

    /// <summary>
    /// The parameter hides the on field. With fadeTest it fades off whatever is passed; otherwise
    /// it stops only the blink loop and sets the state to the parameter.
    /// </summary>
    public void stopAnimation(bool on){

        if(fadeTest){

            if(startBlinkingCoroutine != null){
                StopCoroutine(startBlinkingCoroutine);
            }
            if(fadeCoroutine != null){
                StopCoroutine(fadeCoroutine);
            }

            setNewOffState();
        }
        else {
            if(startBlinkingCoroutine != null){
                StopCoroutine(startBlinkingCoroutine);
            }

            if(!on){
                if(fadeTest){
                    setNewOffState();
                } else{
                    setOffState();
                }
            }
            else {
                if(fadeTest){
                    setNewOnState();
                } else{
                    setOnState();
                }
            }
        } 
    }

    /// <summary>
    /// Start blinking the animation with a set number of times it should blink
    /// </summary>
    /// <param name="numOfBlinkTimes">Number of times the animation should blink</param>
    public void startAnimation(int numOfBlinkTimes){

        // Unlike the parameterless overload, this leaves a running fade alone.
        if(startBlinkingCoroutine != null){
            StopCoroutine(startBlinkingCoroutine);
        }

        startBlinkingCoroutine = StartCoroutine(startBlinking(numOfBlinkTimes));
    }

    IEnumerator startBlinking(int numOfBlinkTimes){

        //keep track of whether it has been a full ON-OFF blink or just a half blink
        int blinkCounter = 0;

        while (true){
        
            // With fadeTest the direction reads on, which fade only updates after its roughly 0.3
            // seconds of steps, so an interval shorter than that restarts the same fade direction
            // again.
            if(on){
                if(fadeTest){
                    setNewOffState();
                }
                else {
                    setOffState();
                }
            }
            else {
                if(fadeTest){
                    setNewOnState();
                }
                else {
                    setOnState();
                }
            }

            //If the function has received an input for how many times the animation should blink
            if(numOfBlinkTimes != -1){
                //if number of blinks has reached
                if(numOfBlinkTimes == blinkCounter){
                    // This stops this coroutine at its next yield and leaves the button on, or
                    // fading off with fadeTest. With a count of n, that happens after n + 1
                    // toggles, since the counter starts at 0.
                    stopAnimation(true);
                }
            }

            blinkCounter++;
            yield return new WaitForSeconds(interval);
        }

    }

    public void setNewOnState()
    {
        if(fadeCoroutine != null){
            StopCoroutine(fadeCoroutine);
        }
        // 0.3 seconds from the overlay's current alpha up to 0.9.
        fadeCoroutine = StartCoroutine(fade(true, 0.3f, 0.9f, 0.0f)); 
    }

    public void setNewOffState()
    {
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }
        fadeCoroutine = StartCoroutine(fade(false, 0.3f, 0.9f, 0.0f));
    }

    /// <summary>
    /// Frames is the step count. With time 0.3 and a fixedDeltaTime of 0.02 it is 15, so alpha
    /// moves 0.9 / 15 = 0.06 per step, and the loop runs 16 times with one fixed update each. Alpha
    /// starts from the overlay's current value, so a fade that replaces an interrupted one carries
    /// on from where that one stopped.
    /// </summary>
    IEnumerator fade(bool fadeIn, float time, float maxVal, float minVal) {
        float Frames = time / Time.fixedDeltaTime;
        float currVal = overlayImage.color.a;
        float diff = maxVal / (Frames);

        float diffR =  (onTextRGB.r - offTextRGB.r) / Frames;
        float diffG = (onTextRGB.g - offTextRGB.g) / Frames;
        float diffB = (onTextRGB.b - offTextRGB.b) / Frames;

        Color currTextRGB;

        if(!reverseColorBehaviour){
            // For a non-reversed fade-in the text starts at offTextRGB and each of the Frames
            // steps adds (on - off) / Frames, reaching onTextRGB on the last pass; the other three
            // cases mirror this.
            currTextRGB = fadeIn ? offTextRGB : onTextRGB;
        } else {
            currTextRGB = fadeIn ? onTextRGB : offTextRGB;
        }
     
        for (int i = 0; i <= Frames; i++) {
            overlayImage.color = new Color(1, 1, 1, currVal);
            if (overlayImagePressed != null) {
                overlayImagePressed.color = new Color(1, 1, 1, currVal);
            }

            if (changeTextColor) {
                textComponent.color = currTextRGB;
            }

            if (overlayImagePressed != null){
                // SpriteState is a struct, so this only updates the stored copy; the button sees
                // it the next time setOnState assigns pressedSpriteOn.
                pressedSpriteOn.pressedSprite = overlayImagePressed.sprite;
            }
            
            if (fadeIn) {
                if(currVal < maxVal){
                    currVal += diff;
                } else{
                    currVal = maxVal;
                }

                    if (changeTextColor) {
                        // Each channel steps by its share toward the other end colour. The
                        // diffs carry their sign; reverseColorBehaviour swaps the end colours.
                        if (reverseColorBehaviour) {
                            currTextRGB.r -= diffR;
                        } else {
                            currTextRGB.r += diffR;
                        }

                        if (reverseColorBehaviour) {
                            currTextRGB.g -= diffG;
                        } else {
                            currTextRGB.g += diffG;
                        }

                        if (reverseColorBehaviour) {
                            currTextRGB.b -= diffB;
                        } else {
                            currTextRGB.b += diffB;
                        }
                    }

            }
            else {
                if(currVal > minVal){
                    currVal -= diff;
                } else {
                    currVal = minVal;
                }

                    if (changeTextColor) {
                        if (reverseColorBehaviour) {
                            currTextRGB.r += diffR;
                        } else {
                            currTextRGB.r -= diffR;
                        }

                        if (reverseColorBehaviour) {
                            currTextRGB.g += diffG;
                        } else {
                            currTextRGB.g -= diffG;
                        }

                        if (reverseColorBehaviour) {
                            currTextRGB.b += diffB;
                        } else {
                            currTextRGB.b -= diffB;
                        }
                    }

            }
            yield return new WaitForFixedUpdate();
        }

        // This is reached only when the loop completes; a fade stopped midway leaves on unchanged.
        if (fadeIn) {
            on = true;
        }
        else {
            on = false;
        }
    }

    /// <summary>
    /// The overlay swap is undone by fadePointerUp. textComponentRect is only set in Start when
    /// textComponent exists, which the same null check guards here.
    /// </summary>
    public void fadePointerDown(){
        overlayImage.enabled = false;
        if(overlayImagePressed != null){
            overlayImagePressed.enabled = true;
        }

        if(textComponent != null) {
            textComponentRect.localPosition = new Vector2(textComponentRect.localPosition.x - OnclickTextDeltaX, textComponentRect.localPosition.y - OnclickTextDeltaY);
        }
    }

    public void fadePointerUp(){
        overlayImage.enabled = true;
        if (overlayImagePressed != null)
        {
            overlayImagePressed.enabled = false;
        }

        if (textComponent != null)
        {
            textComponentRect.localPosition = new Vector2(textComponentRect.localPosition.x + OnclickTextDeltaX, textComponentRect.localPosition.y + OnclickTextDeltaY);
        }
    }

    /// <summary>
    /// reverseColorBehaviour swaps which colour counts as on. image and button are looked up if
    /// still null, so this also works when called before Start. on is set at once; with fadeTest a
    /// fade-in also starts and sets it again when done.
    /// </summary>
    public override void setOnState(){

        if (changeTextColor && textComponent != null){
            if(!reverseColorBehaviour){
                textComponent.color = onTextRGB;
            } else {
                textComponent.color = offTextRGB;
            }
                
        }
            

        if(image == null){
            image = GetComponent<Image>();
        }
        image.sprite = onDefault;
        
        if(button == null){
            button = GetComponent<Button>();
        }
        button.spriteState = pressedSpriteOn;
        on = true;

        if(fadeTest){
            setNewOnState();
        }
        
    }

    /// <summary>
    /// The mirror of setOnState: off text colour (swapped by reverseColorBehaviour), offDefault
    /// sprite and pressedSpriteOff, then a fade-out when fadeTest is set.
    /// </summary>
    public override void setOffState(){

        if (changeTextColor && textComponent != null){
            if(!reverseColorBehaviour){
                textComponent.color = offTextRGB;
            } else {
                textComponent.color = onTextRGB;
            }
        }
            

        if(image == null){
            image = GetComponent<Image>();
        }
        image.sprite = offDefault;
        
        if(button == null){
            button = GetComponent<Button>();
        }
        button.spriteState = pressedSpriteOff;
        on = false;

        if(fadeTest){
            setNewOffState();
        }
    }
}
