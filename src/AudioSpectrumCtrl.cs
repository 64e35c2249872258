/*
 * Each frame reads 128 spectrum bins from the audio listener and sums them into 12 slots. Higher
 * slots are boosted more, and each result is compressed and written as the vertical scale of a UI
 * bar. All three passes share _scaleArray, which is cleared at the start of every frame.
 */
using UnityEngine;

public class AudioSpectrumCtrl : MonoBehaviour
{
    private const int _spNum = 128;
    private const int _dispNum = 12;

    public UITexture[] _spectrumUI;

    float[] _spectramData = new float[_spNum];
    float[] _scaleArray = new float[_dispNum];

    void Update()
    {
        AudioListener.GetSpectrumData(_spectramData, 0, FFTWindow.BlackmanHarris);
        System.Array.Clear(_scaleArray, 0, _scaleArray.Length);

        int sample = AudioSettings.outputSampleRate;
        int samplePerOfs = sample / _dispNum;

        // サンプル数からスケールに変換
        for ( int i = 0; i < _spectramData.Length; i++ )
        {
            // Ten bins go to each slot, but bins 120 to 127 give 12 and are clamped into slot 11,
            // so the last slot sums 18 bins.
            int ofs = i / 10;
            if( ofs >= _scaleArray.Length ) ofs = _scaleArray.Length - 1;
            _scaleArray[ ofs ] += _spectramData[i];

            if( float.IsNaN( _scaleArray[ ofs ] ) )
            {
                _scaleArray[ ofs ] = 0.1f;
            }
        }

        // ボリューム調整＆暴れ防止
        for (int i = 0; i < _scaleArray.Length; i++)
        {
            // At a 48000 Hz output rate samplePerOfs is 4000, so slot 0 is multiplied by about
            // 13.3 and slot 11 by about 160.
            _scaleArray[i] *= samplePerOfs * (i + 1) * 0.0033333334f;
            if (_scaleArray[i] > 7f)
            {
                _scaleArray[i] = 7f;
            }

            // After the cap at 7, a slot of 1.75 becomes sqrt(0.25) times 7 = 3.5, and 7 stays 7.
            float tmp = Mathf.Sqrt( _scaleArray[i] * 0.142857143f );
            _scaleArray[i] = tmp * 7f;

            if (_scaleArray[i] < 0.1f)
            {
                _scaleArray[i] = 0.1f;
            }

            if( float.IsNaN( _scaleArray[i] ) )
            {
                _scaleArray[i] = 0.1f;
            }
        }

        // UI表示位置
        for (int i = 0; i < _spectrumUI.Length; i++)
        {
            // Bars map onto the highest slots: with 8 bars, bar 0 reads slot 4 and bar 7 reads
            // slot 11.
            int arrayidx = _scaleArray.Length - _spectrumUI.Length + i;
            _spectrumUI[i].cachedTransform.localScale = new Vector3( 1, _scaleArray[arrayidx], 1);
        }

    }
}
