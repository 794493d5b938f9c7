// Placeholder beside the Nova stand-in: declares the shader name CameraPostEffect checks.
// No rendering code.
Shader "Nova/VFX/Overglow"
{
    Properties { _T ("T", Range(0, 1)) = 0 }
}
