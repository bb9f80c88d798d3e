/*
 * Covers transitions by blurring the main camera with BlurOptimized behind an image and a text,
 * and later removes them. FadeIn enables the image, blur and text, then raises blurSize by 0.5
 * every 0.025 s up to 3, showing the text once the blur passes 1. FadeOut lowers the blur to 0,
 * disables blur, image and text, and in build index 0 passes a warning to the MainMenuController.
 * Both are coroutines meant for StartCoroutine after Start has found the camera and image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class Fader : MonoBehaviour
{
    Image img;
    public Text fadeText;
    public Camera mainC;
    public BlurOptimized blurEffect;

    MainMenuController mainMenuControl;
    float blurMin = 0;
    float blurMax = 3f;

    void Start()
    {
        // The menu controller is looked up only in scene 0, matching the check in FadeOut.
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            mainMenuControl = GameObject.FindGameObjectWithTag("MainMenuControl").GetComponent<MainMenuController>();
        }
        mainC = Camera.main;
        blurEffect = mainC.GetComponent<BlurOptimized>();
        img = this.gameObject.GetComponent<Image>();        
    }

    void Update()
    {
        
    }
    public IEnumerator FadeOut (string warning) {
        yield return new WaitForSeconds(0.1f);
        fadeText.enabled = false;
        float intensity = blurEffect.blurSize;
        // Starting from 3, this takes six steps, about 0.15 s after the initial 0.1 s wait.
        while (intensity > blurMin) {
            intensity -= 0.5f;
            blurEffect.blurSize = intensity;
            yield return new WaitForSeconds(0.025f);
        }
        blurEffect.blurSize = blurMin;
        blurEffect.enabled = false;
        img.enabled = false;

        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            mainMenuControl.DisplayWarning(warning);
        }
    }

    public IEnumerator FadeIn (string textToShow) {
        img.enabled = true;
        blurEffect.enabled = true;
        fadeText.text = string.Empty;
        fadeText.enabled = true;
        yield return new WaitForSeconds(0.1f);
        float intensity = blurEffect.blurSize;
        while (intensity < blurMax) {
            intensity += 0.5f;
            blurEffect.blurSize = intensity;
            // Starting from 0, the text appears on the third step, at 1.5.
            if (intensity > 1) {
                fadeText.text = textToShow;
            }
            yield return new WaitForSeconds(0.025f);
        }
        blurEffect.blurSize = blurMax;
    }
}
