using System.Collections.Generic;
using System.Linq;
using IO;
using IO.Path;
using Problems.Sync;
using Xunit;

namespace BelnoZo.Tests
{
    public class ProblemsSyncTests
    {
        /// <summary>A problem that solves unless its cause is Locked.</summary>
        class TestProblem : SyncProblem
        {
            public TestProblem(SyncError error) : base(null, NodeType.File, error, PathOrigin.Local, 3) { }
            public override bool Solve(bool pAutoSolve)
            {
                var solved = syncError != SyncError.Locked;
                if (solved) OnSolveSuccess(new SyncProblemEventArgs(this)); else OnSolveFailed(new SyncProblemEventArgs(this));
                return solved;
            }
        }

        class TestProblems : SyncProblems<TestProblem>
        {
            public List<int> Notified = new List<int>();
            public TestProblems() { NotifyRemainingSyncProblems += (s, e) => Notified.Add(e.SyncProblems.Count); }
            public override bool AddSyncProblem(IPath pPath, NodeType pNodeType, SyncError pProblemType, PathOrigin pPathOrigin)
            {
                var problem = new TestProblem(pProblemType);
                problem.SolveSucces += SyncProblem_SolveSucces;
                syncProblems.Add(problem);
                return true;
            }
        }

        [Fact]
        public void SolvingAllProblemsEmptiesTheListAndTellsListeners()
        {
            var problems = new TestProblems();
            problems.AddSyncProblem(null, NodeType.File, SyncError.Conflict, PathOrigin.Local);
            problems.AddSyncProblem(null, NodeType.Directory, SyncError.PathTooLong, PathOrigin.Remote);
            Assert.True(problems.SolveAll(true));
            Assert.Empty(problems.GetAll());
            Assert.Equal(new[] { 0 }, problems.Notified);
        }

        [Fact]
        public void UnsolvedProblemStaysAndSolveAllReportsFailure()
        {
            var problems = new TestProblems();
            problems.AddSyncProblem(null, NodeType.File, SyncError.Conflict, PathOrigin.Local);
            problems.AddSyncProblem(null, NodeType.File, SyncError.Locked, PathOrigin.Local);
            Assert.False(problems.SolveAll(false));
            Assert.Equal(SyncError.Locked, problems.GetAll().Single().SyncError);
            Assert.Empty(problems.Notified);
        }
    }
}
