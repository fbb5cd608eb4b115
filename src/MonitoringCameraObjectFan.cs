/*
 * Sweeps the camera back and forth about the Y axis on each monitoring frame by overriding
 * UpdateAngleArea. Start first turns the object by half of baseAngle and stores that as
 * startRotation. The sweep between 0 and -baseAngle relative to it is therefore centered on the
 * original facing: baseAngle 30 swings from +15 to -15 degrees. The parity of rotationCount picks
 * which end tmpAngle eases toward.
 */
using UnityEngine;

public class MonitoringCameraObjectFan : MonitoringCameraObjectBase
{
    [SerializeField]
    Quaternion targetRotate;

    [SerializeField]
    int rotationCount;
    [SerializeField]
    float baseAngle = 30f; // 初期設定値
    [SerializeField]
    float tmpAngle;
    /// <summary>
    /// Scales the fraction of the remaining angle covered in each frame.
    /// </summary>
    public float delay = 0.5f;

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

        InGameManager.PlacementObject placementData = baseData as InGameManager.PlacementObject;
        if (placementData == null)
            return;

        if (placementData.generateData == null) {
            Debug.LogError("サーチライトのspawnIdが設定されていません id=" + objectId);
            return;
        }

        // ドロップ値1 に初期設定値
        if (placementData.generateData.dropValue1 > 0)
            baseAngle = placementData.generateData.dropValue1;
    }

    protected override void Start()
    {
        base.Start();
        // Runs after base.Start, so it reads the rotation that the base class captured.
        Quaternion newRot = startRotation * Quaternion.AngleAxis(baseAngle/2, Vector3.up);
        myTransform.rotation = newRot;
        startRotation = newRot;
    }

    protected override void UpdateAngleArea()
    {
        base.UpdateAngleArea();
        // Fraction of the remaining angle covered in one frame. With speed 3.5, a 0.016 s frame
        // and delay 0.5, t is about 0.028.
        float t = speed * Singleton<TimeManager>.I.DeltaTime3D * delay;
        if (rotationCount % 2 == 0)
        {
            // 右回転から左回転
            tmpAngle = Mathf.Lerp(tmpAngle, -baseAngle, t);
            myTransform.rotation = startRotation * Quaternion.AngleAxis(tmpAngle, Vector3.up);
            // Flips direction once Util.Ftoi(baseAngle + tmpAngle) is at most 0, which makes
            // rotationCount odd.
            if (Util.Ftoi(baseAngle + tmpAngle) <= 0)
            {
                rotationCount ++;
            }
        }
        else
        {
            // 左回転から右回転
            tmpAngle = Mathf.Lerp(tmpAngle, 0, t);
            myTransform.rotation = startRotation * Quaternion.AngleAxis(tmpAngle, Vector3.up);
            // Flips back once Util.Ftoi(tmpAngle) is at least 0.
            if (Util.Ftoi(tmpAngle) >= 0)
            {
                rotationCount ++;
            }
        }

    }
}
