/*
 * Places a camera so that a set of world points fits inside its view frustum for a given rotation
 * and field of view. calcCamPos turns the four side planes of the frustum into outward normals,
 * pushes each plane out to the farthest target, and solves for the point where the planes meet. An
 * instance stores those settings, filled from Camera.main where left unset, and getCamPos passes
 * them to calcCamPos.
 */
using UnityEngine;

public class CamAutoPos
{
  
    //==================================================
    public Quaternion rot;
    /// <summary>
    /// Angles are in degrees and are half-angles measured from the view axis, so the default is
    /// half of Camera.main.fieldOfView.
    /// </summary>
    public float vfv; // 垂直視野角
    public float hfv; // 水平視野角
    public float Znear, Zfar;

    public CamAutoPos(
        Quaternion? rot = null, // カメラがワールドのどの向きで写すか
        float vfv = float.NaN,
        float hfv = float.NaN,
        float Znear = -1f,
        float Zfar = -1f
    )
    {
        this.rot = rot.HasValue ? rot.Value : Camera.main.transform.localRotation;
        this.vfv = float.IsNaN(vfv) ? 0.5f * Camera.main.fieldOfView : vfv;
        // The half horizontal angle comes from the half vertical one and the screen aspect: 30
        // degrees on a 1920×1080 screen gives atan(tan 30° × 1.78) ≈ 45.7 degrees.
        this.hfv = float.IsNaN(hfv) ? (180f / Mathf.PI) * Mathf.Atan(Mathf.Tan((Mathf.PI / 180f) * this.vfv) * Screen.width / Screen.height) : hfv;
        this.Znear = Znear >= 0 ? Znear : Camera.main.nearClipPlane;
        this.Zfar = Zfar >= 0 ? Zfar : Camera.main.farClipPlane;
    }

    //==================================================
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        var that = obj as CamAutoPos;
        if (that == null)
        {
            return false;
        }
        return this.rot == that.rot && this.vfv == that.vfv && this.hfv == that.hfv && this.Znear == that.Znear && this.Zfar == that.Zfar;
    }

    public override int GetHashCode()
    {
        // Equal objects share vfv and hfv, so they always get the same hash.
        return (int)(this.vfv * this.hfv);
    }

    //==================================================
    public static float maxDotVec(Vector3[] posTrCam, Vector3 vVec)
    {
        // Returns the largest projection of any point onto vVec. Because sl starts as NaN, the
        // first point always replaces it, and an empty array returns NaN.
        float sl = float.NaN;
        for (int i = 0; i < posTrCam.Length; i++)
        {
            var tmp = Vector3.Dot(posTrCam[i], vVec);
            if (tmp > sl || float.IsNaN(sl))
            {
                sl = tmp;
            }
        }
        return sl;
    }

    public static Vector3 calcCamPos(
        Vector3[] targetPos,
        Quaternion? rot = null, // カメラがワールドのどの向きで写すか
        float vfv = float.NaN, // 垂直視野角
        float hfv = float.NaN, // 水平視野角
        float Znear = 0.0f,
        float Zfar = float.PositiveInfinity
    )
    {

        var camRot = rot.HasValue ? rot.Value : Camera.main.transform.localRotation;
        vfv = float.IsNaN(vfv) ? 0.5f * Camera.main.fieldOfView : vfv;
        hfv = float.IsNaN(hfv) ? (180f / Mathf.PI) * Mathf.Atan(Mathf.Tan((Mathf.PI / 180f) * vfv) * Screen.width / Screen.height) : hfv;

        // 正対点を0とした場合のフラストラムのラジアン角
        float vrad = (Mathf.PI / 180f) * vfv;
        float sy = Mathf.Sin(vrad);
        float cy = Mathf.Cos(vrad);
        float hrad = (Mathf.PI / 180f) * hfv;
        float sx = Mathf.Sin(hrad);
        float cx = Mathf.Cos(hrad);
        // These are the outward normals of the bottom, top, left and right frustum planes in
        // camera space, where the camera looks along +z.
        var vd = new Vector3(0, -cy, -sy);
        var vu = new Vector3(0, cy, -sy);
        var vl = new Vector3(-cx, 0, -sx);
        var vr = new Vector3(cx, 0, -sx);

        var maxDown = maxDotVec(targetPos, camRot * vd);
        var maxUp = maxDotVec(targetPos, camRot * vu);
        var maxLeft = maxDotVec(targetPos, camRot * vl);
        var maxRight = maxDotVec(targetPos, camRot * vr);

        var maxBack = maxDotVec(targetPos, camRot * Vector3.back);
        // Each pair of opposite planes fixes one sideways coordinate and one depth. The larger
        // depth wins so that both pairs hold, and maxBack + Znear keeps every point at least Znear
        // in front of the camera. Example: with 45° half-angles, points (±1,0,0) and identity
        // rotation, maxLeft = maxRight ≈ 0.707, so x = 0 and z = -1.
        return camRot * new Vector3(
            0.5f * (maxRight - maxLeft) / cx,
            0.5f * (maxUp - maxDown) / cy,
            -Mathf.Max(
                0.5f * (maxLeft + maxRight) / sx,
                0.5f * (maxDown + maxUp) / sy,
                maxBack + Znear
            )
        );
    }

    public Vector3 getCamPos(Vector3[] targetPos)
    {
        return calcCamPos(targetPos, rot, vfv, hfv, Znear, Zfar);
    }
}
