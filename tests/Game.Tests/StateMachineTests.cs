/*
 * Unit-tests StateMachine and SequentialStateMachine without a scene. The states log their init
 * and finish calls into a shared list, so each test checks the exact order of lifecycle calls.
 * StateMachine holds several states at once, and a state appended to another starts when one of
 * that type finishes. SequentialStateMachine runs its queue one state at a time.
 */
using System.Collections.Generic;
using Xunit;

public class StateMachineTests {
    // a state that finishes on the update after Done is set, and records what happened to it
    private class TestState : IState {
        public readonly List<string> Log;
        public readonly string Name;
        /// <summary>
        /// Set by a test so the next Update finishes the state.
        /// </summary>
        public bool Done;

        public TestState(string name, List<string> log) {
            Name = name;
            Log = log;
        }

        public void InitState() {
            Log.Add(Name + ".init");
        }

        public bool UpdateState() {
            return Done;
        }

        public void FinishState() {
            Log.Add(Name + ".finish");
        }
    }

    /// <summary>
    /// A second type, so a state appended to a TestState can be told apart from states of the
    /// TestState type.
    /// </summary>
    private class OtherState : TestState {
        public OtherState(string name, List<string> log) : base(name, log) {
        }
    }

    [Fact]
    public void AppendedStateStartsWhenAStateOfThatTypeFinishes() {
        var log = new List<string>();
        var machine = new StateMachine();
        var first = new TestState("a", log);
        var sameType = new TestState("b", log);
        var next = new OtherState("next", log);
        machine.SendState(first);
        machine.SendState(sameType);
        // Appended to a, yet started by b's finish: the match is by type, as the test name says,
        // and a is never finished.
        machine.AppendState(first, next);

        sameType.Done = true;
        machine.Update();

        Assert.Equal(new[] { "a.init", "b.init", "b.finish", "next.init" }, log);
        Assert.True(machine.HasState(next));
        Assert.False(machine.HasAppendedStates());
    }

    [Fact]
    public void FinishEventFiresOnce() {
        var log = new List<string>();
        var machine = new StateMachine();
        var first = new TestState("a", log);
        var second = new TestState("b", log);
        int fired = 0;
        machine.AddStateFinishEvent(first, () => fired++);
        machine.SendState(first);
        machine.SendState(second);

        // Both states are TestState; fired stays at 1, so finishing b does not run the event bound
        // to a.
        machine.FinishState(first);
        machine.FinishState(second);

        Assert.Equal(1, fired);
    }

    [Fact]
    public void FinishAllStatesDropsWaitingStates() {
        var log = new List<string>();
        var machine = new StateMachine();
        var first = new TestState("a", log);
        var next = new OtherState("next", log);
        machine.SendState(first);
        machine.AppendState(first, next);

        // FinishAllStates also drops the appended state, so the later finish of a TestState starts
        // nothing.
        machine.FinishAllStates();
        var again = new TestState("again", log);
        machine.SendState(again);
        again.Done = true;
        machine.Update();

        Assert.DoesNotContain("next.init", log);
        Assert.False(machine.HasState(next));
    }

    [Fact]
    public void SequentialMachineRunsTheQueueInOrder() {
        var log = new List<string>();
        var machine = new SequentialStateMachine();
        var a = new TestState("a", log);
        var b = new TestState("b", log);
        var c = new TestState("c", log);
        // a and b are marked done before any Update, c is not.
        machine.AddToQueue(new IState[] { a, b, c });
        a.Done = true;
        b.Done = true;

        // Each Update finishes the current state and inits the next; c is not done, so the machine
        // stays active.
        machine.Update();
        machine.Update();

        Assert.Equal(new[] { "a.init", "a.finish", "b.init", "b.finish", "c.init" }, log);
        Assert.True(machine.IsActive);
    }

    [Fact]
    public void SequentialMachineNeverQueuesAStateTwice() {
        var log = new List<string>();
        var machine = new SequentialStateMachine();
        var a = new TestState("a", log);
        var b = new TestState("b", log);
        machine.AddToQueue(a);
        machine.AddToQueue(b);
        // Adding a or b again adds nothing, so two finishes empty the queue and the machine goes
        // inactive.
        machine.AddToQueue(a);
        machine.AddToQueue(b);

        machine.FinishCurrentState();
        machine.FinishCurrentState();

        Assert.Equal(new[] { "a.init", "a.finish", "b.init", "b.finish" }, log);
        Assert.False(machine.IsActive);
    }
}
