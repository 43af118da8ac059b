/*
 * Checks that CachePools gives a freed object back, inactive while pooled, on the next Alloc of
 * the same prefab, and builds a new one once the pool is empty.
 */
using UnityEngine;
using Xunit;

public class CoreTests
{
    [Fact]
    public void CachePoolsReusesAFreedObjectOfTheSamePrefab()
    {
        Fresh.Run(() =>
        {
            Engine.Reset();
            GameObject prefab = new GameObject("coin");
            CachePools pools = Singleton<CachePools>.Instance;
            GameObject first = pools.Alloc(prefab, null);
            pools.Free(first);
            Assert.False(first.activeSelf);
            Assert.Same(first, pools.Alloc(prefab, null));
            Assert.NotSame(first, pools.Alloc(prefab, null));
        });
    }
}
