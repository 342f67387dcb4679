namespace Nucleus
{
    /// <summary>
    /// Plain 4x4 float matrix value type, row by row, laid out like Matrix.
    /// </summary>
    public struct float4x4
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;
    }
}
