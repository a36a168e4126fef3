/*
 * Declares a pool of Transforms that adds nothing to ObjectPool.
 */
using UnityEngine;

public class ChainPool : ObjectPool<Transform> {

}
