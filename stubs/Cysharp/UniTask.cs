// Stand-in for Cysharp.Threading.Tasks (UniTask): awaitable tasks over System.Threading.Tasks whose waits run on the frame loop.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    public readonly struct UniTask
    {
        readonly Task task;

        UniTask(Task task) { this.task = task; }

        public TaskAwaiter GetAwaiter() => task.GetAwaiter();

        /// <summary>Completes once the scaled game time (Time.time) has moved on by delay, checked each frame.</summary>
        public static UniTask Delay(TimeSpan delay)
        {
            var done = new TaskCompletionSource<bool>();
            float end = Time.time + (float)delay.TotalSeconds;
            void Check() { if (Time.time >= end) done.SetResult(true); else StubHost.Engine.Post(Check); }
            StubHost.Engine.Post(Check);
            return new UniTask(done.Task);
        }

        /// <summary>Polls each frame until ready() holds, then completes with result().</summary>
        internal static Task<T> OnFrames<T>(Func<bool> ready, Func<T> result)
        {
            var done = new TaskCompletionSource<T>();
            void Check()
            {
                if (!ready()) { StubHost.Engine.Post(Check); return; }
                try { done.SetResult(result()); } catch (Exception e) { done.SetException(e); }
            }
            Check();
            return done.Task;
        }
    }

    /// <summary>The return type of an async method; awaiting it gives its result.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> task;

        internal UniTask(Task<T> task) { this.task = task; }

        public TaskAwaiter<T> GetAwaiter() => task.GetAwaiter();
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> builder;

        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { builder = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(builder.Task);
        public void Start<TStateMachine>(ref TStateMachine machine) where TStateMachine : IAsyncStateMachine => builder.Start(ref machine);
        public void SetStateMachine(IAsyncStateMachine machine) => builder.SetStateMachine(machine);
        public void SetResult(T result) => builder.SetResult(result);
        public void SetException(Exception exception) => builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine machine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref machine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine machine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
    }

    /// <summary>A web request that ended in a connection or HTTP error; the message holds the error and the reply's text.</summary>
    internal class UnityWebRequestException : Exception
    {
        public UnityWebRequestException(UnityWebRequest request)
            : base(request.error + Environment.NewLine + request.downloadHandler?.text) { }
    }

    public static class UnityAsyncExtensions
    {
        /// <summary>`await request.SendWebRequest()`: waits, frame by frame, until the request is done; a failed request throws.</summary>
        public static TaskAwaiter<UnityWebRequest> GetAwaiter(this UnityWebRequestAsyncOperation operation) =>
            UniTask.OnFrames(() => operation.isDone, () =>
            {
                var request = operation.webRequest;
                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                    throw new UnityWebRequestException(request);
                return request;
            }).GetAwaiter();
    }
}
