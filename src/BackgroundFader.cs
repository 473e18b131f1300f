/*
 * Freezes and blurs the game view behind the UI. After FadeIn, the next Update renders this
 * object's camera once into a quarter-size buffer, blurs it in two shader passes and switches that
 * camera off, while a command buffer on the UI camera draws the blurred frame. FadeOut undoes both
 * steps.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class BackgroundFader : MonoBehaviour {
    public RenderTexture screenBuffer;
    public RenderTexture tempBuffer;
    public RenderTexture finalBuffer;
    bool effectEnabled = false;
    CommandBuffer cb;
    Material blurMat;
    bool renderNextFrame = false;

    void Start(){
        blurMat = new Material(Shader.Find("Hidden/Jumpy/BlurFade"));
        // The buffers are a quarter of the screen size, so a 1920x1080 screen gives 480x270
        // buffers for the two blur passes.
        int width = Screen.width/4;
        int height = Screen.height/4;
        // Only the camera's render target gets a 24-bit depth buffer, because the blur targets are
        // written by blits alone.
        screenBuffer = new RenderTexture(width, height, 24);
        tempBuffer = new RenderTexture(width, height, 0);
        finalBuffer = new RenderTexture(width, height, 0);
        cb = new CommandBuffer();
        // This is recorded once and only draws finalBuffer onto the UI camera's target while
        // FadeIn has it attached.
        cb.Blit(finalBuffer, BuiltinRenderTextureType.CameraTarget);
    }

    void OnDestroy(){
        Destroy(screenBuffer);
        Destroy(tempBuffer);
        Destroy(finalBuffer);
        Destroy(blurMat);
        if (cb != null) cb.Release();
    }

    void RenderBlur(){
        Camera c = GetComponent<Camera>();
        c.targetTexture = screenBuffer;
        c.Render();
        c.targetTexture = null;
        // Pass 0 and then pass 1 of the same material run, passing through tempBuffer.
        Graphics.Blit(screenBuffer, tempBuffer, blurMat, 0);
        Graphics.Blit(tempBuffer, finalBuffer, blurMat, 1);
    }

    void Update(){
        // Debug toggle effect on/off with the 'q' key
        if(renderNextFrame){
            // The render waits for the Update after FadeIn. Then the game camera is switched off
            // and the blurred still stays on screen through the UI camera's command buffer.
            renderNextFrame = false;
            RenderBlur();
            Camera c = GetComponent<Camera>();
            c.enabled = false;
        }
        if (Input.GetKeyDown(KeyCode.Q)) {
            if (effectEnabled) {
                FadeOut();
            }else{
                FadeIn();
            }
        }
    }

    public void FadeIn(){
        GlobalManager gm = GlobalManager.Instance;
        renderNextFrame = true;
        effectEnabled = true;
        gm.UICamera.AddCommandBuffer(CameraEvent.AfterImageEffects, cb);
    }

    public void FadeOut(){
        GlobalManager gm = GlobalManager.Instance;
        effectEnabled = false;
        // The camera has to be switched back on here, since the deferred render in Update switched
        // it off.
        GetComponent<Camera>().enabled = true;
        gm.UICamera.RemoveCommandBuffer(CameraEvent.AfterImageEffects, cb);
    }
}
