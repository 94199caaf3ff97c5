/*
 * Tests cover three DaldeNor helpers: critical cancellation through a singleton
 * CriticalCancelationManager, the constructor rule of Singleton, and batching and flushing in
 * DelayedQueueComponent. CopyJob records whether its token was already cancelled when DoCancel
 * ran, then confirms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DaldeNor;
using Xunit;

namespace BelnoZo.Tests
{
    public class DaldeNorTests
    {
        private class CopyJob : CriticalCancelationByToken
        {
            public bool TokenCancelledWhenAsked;

            /// <summary>
            /// Confirming at once lets Cancel finish, after which the test expects the job
            /// cancelled and gone from the manager.
            /// </summary>
            protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
            {
                TokenCancelledWhenAsked = IsTokeCancelled;
                confirmCancel.Confirm();
            }
        }

        private class PublicOnly
        {
            public PublicOnly() { }
        }

        [Fact]
        public void CriticalCancelation_cancels_its_token_and_leaves_the_manager()
        {
            var manager = Singleton<CriticalCancelationManager>.Instance;
            var job = new CopyJob();
            var token = job.GetToken();
            Assert.Same(manager, Singleton<CriticalCancelationManager>.Instance);
            // Once the job exists and has handed out its token, the manager lists it by its class
            // name.
            Assert.Contains(nameof(CopyJob), manager.Running);

            job.Cancel(new CancellationInfo("test", "quit"));

            Assert.True(token.IsCancellationRequested);
            // True means the token was cancelled before DoCancel was asked to confirm.
            Assert.True(job.TokenCancelledWhenAsked);
            Assert.True(job.IsCancelled);
            Assert.DoesNotContain(nameof(CopyJob), manager.Running);
        }

        [Fact]
        public void Singleton_needs_a_non_public_constructor()
        {
            // Instance must fail for a type whose only constructor is public.
            Assert.ThrowsAny<Exception>(() => Singleton<PublicOnly>.Instance);
        }

        [Fact]
        public void DelayedQueue_hands_on_a_burst_as_one_batch_after_the_delay()
        {
            var batches = new List<List<int>>();
            var done = new ManualResetEventSlim();
            // Both changes, added one after the other, must arrive together as one batch [1, 2];
            // the Empty check shows nothing is handed on at once.
            using (var queue = new DelayedQueueComponent<int> { ProcessChangesDelay = 0.05 })
            {
                queue.DelayElapsed += (o, e) => { batches.Add(e.Changes.ToList()); done.Set(); };
                queue.AddChange(1);
                queue.AddChange(2);
                Assert.Empty(batches);
                Assert.True(done.Wait(5000));
            }
            Assert.Equal(new[] { 1, 2 }, Assert.Single(batches));
        }

        [Fact]
        public void DelayedQueue_flush_hands_on_at_once_and_then_reports_flushed()
        {
            var log = new List<string>();
            // The delay is long enough that only Flush can hand the change on within the test; the
            // log order shows DelayElapsed fires before Flushed.
            using (var queue = new DelayedQueueComponent<string> { ProcessChangesDelay = 60 })
            {
                queue.DelayElapsed += (o, e) => log.AddRange(e.Changes);
                queue.Flushed += (o, e) => log.Add("flushed");
                queue.AddChange("a.txt");
                queue.Flush();
            }
            Assert.Equal(new[] { "a.txt", "flushed" }, log);
        }
    }
}
