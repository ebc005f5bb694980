/*
 * Compares the main camera's aspect ratio with a reference ratio and uses the quotient to resize
 * or rescale UI transforms. Each method rounds width / height to two decimals by N2 formatting and
 * parsing before dividing.
 */
using UnityEngine;

public class UiResolutionSizeCheck : MonoBehaviour
{
    protected float Resolution_Rate;

    private float Resolution_WorkWidth      = 1024f;



    /// <summary>
    /// Example: 1920 x 1080 gives 1.777…, rounded to 1.78; against a reference of 1.5 the rate is
    /// about 1.187. Camera.main needs a camera tagged MainCamera.
    /// </summary>
    protected float Resolution_Tr_Rate(float _resolutionWorkRate)
    {
        Camera mainCam = Camera.main;

        //화면픽셀계산
        float resolutionWorkRate = ( mainCam.pixelRect.width / mainCam.pixelRect.height );

        //화면픽셀계산 소숫점으로 변환
        string rateText = resolutionWorkRate.ToString("N2");
        resolutionWorkRate = float.Parse(rateText);        

        //비율
        float workRate = resolutionWorkRate / _resolutionWorkRate;
        return workRate;
    }

    protected float Resolution_Change_Tr_Size(float _resolutionWorkRate , RectTransform _tr)
    {
        Camera mainCam = Camera.main;


        //화면픽셀계산
        float resolutionWorkRate = ( mainCam.pixelRect.width / mainCam.pixelRect.height );

        //화면픽셀계산 소숫점으로 변환
        string rateText = resolutionWorkRate.ToString("N2");
        resolutionWorkRate = float.Parse(rateText);

        //비율
        float workRate = resolutionWorkRate / _resolutionWorkRate;

        // Only the width is scaled; the height is left unchanged.
        _tr.sizeDelta = new Vector2( _tr.sizeDelta.x * workRate , _tr.sizeDelta.y );


        return workRate;
    }

    protected float Resolution_Change_Rate(float _resolutionWorkRate , Transform _tr)
    {
        Camera mainCam = Camera.main;


        //화면픽셀계산
        float resolutionWorkRate = ( mainCam.pixelRect.width / mainCam.pixelRect.height );

        //화면픽셀계산 소숫점으로 변환
        string rateText = resolutionWorkRate.ToString("N2");
        resolutionWorkRate = float.Parse(rateText);

        //비율
        float workRate = resolutionWorkRate / _resolutionWorkRate;

        // Overwrites the x and y scale with the rate instead of multiplying, and keeps z.
        _tr.localScale = new Vector3( workRate , workRate , _tr.localScale.z );

        return workRate;
    }

    
}
