// Placeholder for the blur shader CameraShootingGame looks up by name; no rendering code.
Shader "Custom/BlurCamera"
{
    Properties
    {
        _BlurAmount ("Blur Amount", Float) = 0
        _FlashIntensity ("Flash Intensity", Float) = 0
    }
}
