// Small working replacement for UniTask (Cysharp.Threading.Tasks); no registry serves it. Only what the
// game's scripts call, built on real Tasks and the stand-in's player loop: Delay counts game time and
// WaitUntil is checked once a frame, so continuations run on the loop's thread.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Only Update exists here, where UniTask's enum has many more timings; the timing arguments
    /// below are never read.
    /// </summary>
    public enum PlayerLoopTiming { Update }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly Task _task;
        public UniTask(Task task) { _task = task; }
        internal Task AsTask => _task ?? Task.CompletedTask;
        public TaskAwaiter GetAwaiter() => AsTask.GetAwaiter();

        static readonly List<Func<bool>> s_waits = new List<Func<bool>>();

        static UniTask()
        {
            Engine.Tick += () =>
            {
                foreach (Func<bool> done in s_waits.ToArray())
                {
                    if (done()) s_waits.Remove(done);
                }
            };
        }

        /// <summary>A task that completes on the first frame at which check() holds.</summary>
        static UniTask Every(Func<bool> check, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<bool>();
            s_waits.Add(() =>
            {
                if (cancellationToken.IsCancellationRequested) { tcs.TrySetCanceled(); return true; }
                if (!check()) return false;
                tcs.TrySetResult(true);
                return true;
            });
            return new UniTask(tcs.Task);
        }

        /// <summary>Completes once the game time has passed, at the earliest on the next frame.</summary>
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            // Always counts scaled Time.time and ignores ignoreTimeScale, whereas UniTask counts
            // unscaled time when that flag is true.
            float due = Time.time + (float)delayTimeSpan.TotalSeconds;
            int frame = Time.frameCount;
            return Every(() => Time.frameCount > frame && Time.time >= due - 1e-5f, cancellationToken);
        }

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, delayTiming, cancellationToken);

        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Every(predicate, cancellationToken);

        public static UniTask Create(Func<UniTask> factory) => factory();

        public static SwitchToThreadPoolAwaitable SwitchToThreadPool() => new SwitchToThreadPoolAwaitable();

        public void Forget()
        {
            AsTask.ContinueWith(t => Debug.LogException(t.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> _task;
        public UniTask(Task<T> task) { _task = task; }
        /// <summary>
        /// A default UniTask&lt;T&gt; has no task, so awaiting it throws here, unlike UniTask,
        /// where it completes at once with default(T).
        /// </summary>
        public TaskAwaiter<T> GetAwaiter() => _task.GetAwaiter();
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public readonly struct SwitchToThreadPoolAwaitable
    {
        public Awaiter GetAwaiter() => new Awaiter();

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => false;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => ThreadPool.QueueUserWorkItem(_ => continuation());
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder _builder;
        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { _builder = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(_builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
        public void SetResult() => _builder.SetResult();
        public void SetException(Exception exception) => _builder.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> _builder;
        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { _builder = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(_builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
        public void SetResult(T result) => _builder.SetResult(result);
        public void SetException(Exception exception) => _builder.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    /// <summary>As UniTask does, an exception that ends a UniTaskVoid method is logged, a cancellation (or the end of the process) is not.</summary>
    public struct AsyncUniTaskVoidMethodBuilder
    {
        AsyncTaskMethodBuilder _builder;
        public static AsyncUniTaskVoidMethodBuilder Create() => new AsyncUniTaskVoidMethodBuilder { _builder = AsyncTaskMethodBuilder.Create() };
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
        public void SetResult() => _builder.SetResult();
        public void SetException(Exception exception)
        {
            if (!(exception is OperationCanceledException || exception is ThreadAbortException)) Debug.LogException(exception);
        }
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public static class UnityAsyncExtensions
    {
        /// <summary>
        /// Completes at once without waiting for the operation, unlike UniTask, which resumes only
        /// when the AsyncOperation is done.
        /// </summary>
        public static TaskAwaiter GetAwaiter(this AsyncOperation asyncOperation) => Task.CompletedTask.GetAwaiter();

        /// <summary>A token cancelled when the component's object is destroyed.</summary>
        public static CancellationToken GetCancellationTokenOnDestroy(this MonoBehaviour monoBehaviour)
        {
            var trigger = monoBehaviour.GetComponent<AsyncDestroyTrigger>() ?? monoBehaviour.gameObject.AddComponent<AsyncDestroyTrigger>();
            return trigger.Source.Token;
        }
    }

    public class AsyncDestroyTrigger : MonoBehaviour
    {
        internal readonly CancellationTokenSource Source = new CancellationTokenSource();
        void OnDestroy() => Source.Cancel();
    }
}
