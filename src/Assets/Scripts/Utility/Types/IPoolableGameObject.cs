/*
 * States what a pooled component provides: pool link, setup, teardown and itself.
 */
using UnityEngine;

public interface IPoolableGameObject<T> where T : MonoBehaviour
{
    void SetPool(GameObjectsPool<T> pool);
    void Init();
    void Deinit();
    T Get { get; }
}
