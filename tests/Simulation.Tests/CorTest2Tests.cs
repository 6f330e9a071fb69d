/*
 * Checks the exact order in which CorTest2 logs messages from Start, its coroutine and each of two
 * frames.
 */
using UnityEngine;
using Xunit;

public class CorTest2Tests : SceneTest
{
    [Fact]
    public void LogsStartCoroutineUpdateAndLateUpdateInFrameOrder()
    {
        Make<CorTest2>();
        SceneRunner.Step(2);
        Assert.Equal(new[]
        {
            "start 1", "协程1第一次", "start 2",
            "第1帧开始", "协程1第二次", "协程1第一次", "第1帧结束",
            "第2帧开始", "协程1第二次", "协程1第一次", "第2帧结束",
        }, logs);
    }
}
