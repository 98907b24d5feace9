using UnityEngine;

//Эта фигня нужна для того, что бы объекты падали; ниже список типов компонентов ForceMode для песочницы
//https://docs.unity3d.com/ScriptReference/ForceMode.html

[RequireComponent(typeof(Rigidbody))]
public class Acceleration : MonoBehaviour {

    public Vector3 acceleration = Vector3.zero;

    private Rigidbody _rigid;

    /// <summary>
    /// Looks the Rigidbody up on first use and caches it. RequireComponent guarantees that one
    /// exists.
    /// </summary>
    private Rigidbody rigid{
        get{
            if (_rigid == null){
                _rigid = GetComponent<Rigidbody>();
            }
            return _rigid;
        }
    }

    /// <summary>
    /// ForceMode.Acceleration ignores mass, so every body gets the same acceleration. It is applied
    /// each physics step, so the effect does not depend on frame rate.
    /// </summary>
    void FixedUpdate(){
        rigid.AddForce(acceleration, ForceMode.Acceleration);
    }
}
