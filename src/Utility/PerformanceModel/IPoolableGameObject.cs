using UnityEngine;

public interface IPoolableGameObject<T> where T : MonoBehaviour
{
    IPoolableGameObject<T> Init();

    void Deinit();

    void SetPool(GameObjectsPool<T> pool);

    T Get { get; }
}
