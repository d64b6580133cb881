using System.Collections;
using UnityEngine;

public static class SomeUtils
{
    /// <summary>
    /// 특정 오브젝트를 복제해주는 메서드.
    /// </summary>
    public static GameObject clone(GameObject sourceObj, Transform parent)
    {
        // localPosition is set after parenting, so the clone sits at the parent's origin.
        GameObject resultGameObject = GameObject.Instantiate(sourceObj);
        resultGameObject.transform.SetParent(parent);
        resultGameObject.transform.localPosition = Vector3.zero;

        return resultGameObject;
    }

    /// <summary>
    /// 정해진 시간만큼 대기 후 콜백 메서드를 호출하는 함수
    /// </summary>
    /// <param name="time">대기할 시간</param>
    /// <param name="cb">대기 후 실행될 콜백 메서드</param>
    public static Coroutine timer(this MonoBehaviour target, float time, System.Action cb)
    {
        return target.StartCoroutine(IE_timer(time, cb));
    }

    private static IEnumerator IE_timer(float time, System.Action cb)
    {
        // Scaled time, so a zero timeScale pauses the wait.
        yield return new WaitForSeconds(time);
        cb();
    }
}
