namespace DraleTix
{
    /// <summary>
    /// Compressors for Bayer and real time compression
    /// </summary>
    public enum DSBayerCompressors
    {
        none,
        Bic1,
        Bic2,
        B264
    }

    /// <summary>
    /// Pixel formats supported by DirectShow for a given RGB image type
    /// </summary>
    public enum DSPixelFormatGenICam
    {
        RGBA8Packed
    }

    /// <summary> Codec of the NVENC encoder, H264/HEVC </summary>
    public enum NvCodec
    {
        H264,
        HEVC
    }

    /// <summary> Encoder preset, Default/HQ/LowLatencyHP/HP/LowLatencyHQ/Lossless </summary>
    public enum EncoderPreset
    {
        Default,
        HQ,
        LowLatencyHP,
        HP,
        LowLatencyHQ,
        Lossless
    }

    /// <summary> Rate control mode, CONSTQP / VBR / CBR / VBR_MINQP / _2_PASS_QUALITY / _2_PASS_FRAMESIZE_CAP / _2_PASS_VBR </summary>
    public enum RateControlMode
    {
        CONSTQP,
        VBR,
        CBR,
        VBR_MINQP,
        _2_PASS_QUALITY,
        _2_PASS_FRAMESIZE_CAP,
        _2_PASS_VBR
    }
}
