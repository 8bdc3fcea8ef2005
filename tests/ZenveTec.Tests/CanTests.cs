/*
 * Tests for CAN signal validation and for the request messages that travel over
 * WeakReferenceMessenger.Default. Each test registers Answer recipients for the messages it needs.
 * Their using declarations unregister them when the test ends, so no answer carries over into the
 * next test. A signal check such as IsNameOk, the error indexer, IsMaxMinValid or
 * IsMultiplexorValid either decides on its own or sends a request and combines whatever replies
 * come back. When no recipient is registered, a request keeps its default reply.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.DataSource;
using VBoxVideo.Can.Messages;
using VBoxVideo.Shared.Messages;
using Xunit;
using ZenveTec.Settings;
using ZenveTec.Settings.Properties;

namespace ZenveTec.Tests
{
    // VBoxVideo.Can's rules on the paths that touch no WPF type. The CAN signal asks the rest of the program
    // through the shared WeakReferenceMessenger, so each test answers there as App, the maths
    // channels or a second bus would. CanSettings itself cannot be built here: its constructor takes
    // the WPF Dispatcher; nor can a vehicle database signal, whose unit lookup may show a MessageBox.
    public class CanTests
    {
        // Answers TMessage on the shared messenger until disposed.
        private sealed class Answer<TMessage> : IDisposable
            where TMessage : class
        {
            /// <summary>
            /// The instance itself is the recipient, so Dispose can remove exactly this
            /// registration. The messenger holds recipients weakly, so the using variable in each
            /// test is what keeps the answer alive until it is disposed.
            /// </summary>
            public Answer(Action<TMessage> reply)
            {
                // The handler ignores the recipient argument and hands only the message to reply.
                WeakReferenceMessenger.Default.Register<Answer<TMessage>, TMessage>(this, (_, message) => reply(message));
            }

            /// <summary>
            /// Removes every registration this recipient holds, on all channels.
            /// </summary>
            public void Dispose() => WeakReferenceMessenger.Default.UnregisterAll(this);
        }

        /// <summary>
        /// By default the signal has 8 bits, scale 1 and offset 0, so raw values map straight to 0
        /// to 255 unless a test passes other numbers.
        /// </summary>
        private static CanSignal UserSignal(string name, uint length = 8, double scale = 1, double offset = 0)
        {
            var definition = new CanFullSignal { Name = name, Identifier = 0x123, Length = length, Scale = scale, Offset = offset };
            return new CanSignal(CanOrBluetoothSourceType.User, "user.dbc", definition);
        }

        [Fact]
        public void MaximumSignalCountsAreThoseTheSharedMessengerAnswers()
        {
            // App's answer: a CAN signal limit, no multiplexor limit.
            using var app = new Answer<RequestMaximumSignalCountsMessage>(m => m.Reply((true, false, 64, (int?)null)));

            // Send returns the same request object after all recipients have run, so the replies
            // can be read from the returned value.
            var request = WeakReferenceMessenger.Default.Send(new RequestMaximumSignalCountsMessage());

            // The reply tuple (true, false, 64, null) fills HasCanSignalLimit,
            // HasMultiplexorLimit, MaximumCanSignals and MaximumMultiplexors; the assertion lists
            // these in a different order.
            Assert.Equal((true, (int?)64, false, (int?)null),
                (request.HasCanSignalLimit, request.MaximumCanSignals, request.HasMultiplexorLimit, request.MaximumMultiplexors));
        }

        [Fact]
        public void WithNoAnswerThereIsNoSignalLimit()
        {
            // No recipient is registered here, so the request keeps its defaults: no limit and a
            // null maximum.
            var request = WeakReferenceMessenger.Default.Send(new RequestMaximumSignalCountsMessage());

            Assert.False(request.HasCanSignalLimit);
            Assert.Null(request.MaximumCanSignals);
        }

        [Fact]
        public void SignalNameIsRefusedWhenAnyAnswerSaysItIsTaken()
        {
            CanSignal signal = UserSignal("Speed");
            VerifyIsSignalNameOkRequestMessage asked = null;
            using var maths = new Answer<VerifyIsSignalNameOkRequestMessage>(m => m.Reply(new[] { (true, string.Empty) }));
            using var otherBus = new Answer<VerifyIsSignalNameOkRequestMessage>(m =>
            {
                asked = m;
                m.Reply(new[] { (false, Hd2Resources.ValueAlreadyUsedByCanChannel) });
            });

            // One recipient accepts the name and one refuses it; a single refusal is enough to
            // make IsNameOk false.
            Assert.False(signal.IsNameOk);
            // The request carries the signal itself as SignalReference, together with the name
            // being checked.
            Assert.Same(signal, asked.SignalReference);
            Assert.Equal("Speed", asked.Name);
        }

        [Fact]
        public void SignalNameIsAcceptedWhenAllAnswersAgreeOrNoneCome()
        {
            CanSignal signal = UserSignal("Speed");
            // No recipient is registered yet, so no answer refuses the name and it is accepted.
            Assert.True(signal.IsNameOk);

            using var maths = new Answer<VerifyIsSignalNameOkRequestMessage>(m => m.Reply(new[] { (true, string.Empty) }));
            Assert.True(signal.IsNameOk);
        }

        [Fact]
        public void EmptySignalNameIsRefusedWithoutAsking()
        {
            bool asked = false;
            using var maths = new Answer<VerifyIsSignalNameOkRequestMessage>(m =>
            {
                asked = true;
                m.Reply(new[] { (true, string.Empty) });
            });

            Assert.False(UserSignal(string.Empty).IsNameOk);
            // The empty name is rejected before any request is sent, since the recipient never
            // ran.
            Assert.False(asked);
        }

        [Theory]
        [InlineData(" ", nameof(Hd2Resources.ValueCannotBeEmpty))]
        [InlineData("2nd gear", nameof(Hd2Resources.ValueMustStartWithAlphaCharacter))]
        [InlineData("Oil-temp", nameof(Hd2Resources.ValueCanOnlyContainAlphaNumericCharacters))]
        public void SignalNameMustBeAlphanumericStartingWithALetter(string name, string error)
        {
            // Each case breaks a different rule: whitespace alone counts as empty, a leading digit
            // fails the first-character rule, and a hyphen fails the alphanumeric rule.
            Assert.Equal(Hd2Resources.ResourceManager.GetString(error), UserSignal(name)[nameof(CanSignal.Name)]);
        }

        [Fact]
        public void SignalNameShowsTheFirstClashThatAnAnswerReports()
        {
            CanSignal signal = UserSignal("Wheel speed 2");
            // Spaces inside a name pass the character rules, because the indexer returns null here
            // before any answer is registered.
            Assert.Null(signal[nameof(CanSignal.Name)]);

            // An empty answer (as the maths channels give when the name is free) is no clash.
            using var maths = new Answer<ValidateSignalNamePropertyMessage>(m => m.Reply(string.Empty));
            Assert.Null(signal[nameof(CanSignal.Name)]);

            using var otherBus = new Answer<ValidateSignalNamePropertyMessage>(m => m.Reply(Hd2Resources.ValueAlreadyUsedByCanChannel));
            // Of the two replies, only the second is non-empty, and that clash text is what the
            // indexer returns.
            Assert.Equal(Hd2Resources.ValueAlreadyUsedByCanChannel, signal[nameof(CanSignal.Name)]);
        }

        [Theory]
        [InlineData("km/h", false)]
        [InlineData("m<s", true)]
        [InlineData("N&m", true)]
        public void UnitsMustNotHoldXmlMarkupCharacters(string units, bool refused)
        {
            CanSignal signal = UserSignal("Speed");
            signal.Units = units;

            // A slash is allowed, while both < and & are refused with the same message.
            Assert.Equal(refused ? Hd2Resources.ValueCannotContainFollowingCharacters : null, signal[nameof(CanSignal.Units)]);
        }

        [Theory]
        [InlineData(0, 0, true)]
        [InlineData(100, 200, true)]
        [InlineData(120, 200, false)]
        [InlineData(-50, -20, false)]
        public void UserRangeMustOverlapWhatTheRawBitsCanGive(double minimum, double maximum, bool valid)
        {
            // 8 unsigned bits with scale 0.5 and offset -10 give -10 to 117.5.
            CanSignal signal = UserSignal("Speed", 8, 0.5, -10);
            // Against the raw range of -10 to 117.5: the range 0 to 0 lies inside it, and 100 to
            // 200 overlaps it from 100 to 117.5. The range 120 to 200 lies wholly above it and -50
            // to -20 wholly below, so those two are invalid.
            signal.Signal.Minimum = minimum;
            signal.Signal.Maximum = maximum;

            Assert.Equal(valid, signal.IsMaxMinValid);
        }

        [Theory]
        [InlineData(3f, null)]
        [InlineData(20f, nameof(Hd2Resources.MultiplexorValueNotValid))]
        [InlineData(null, nameof(Hd2Resources.MultiplexorValueNotSet))]
        public void MultiplexorValueMustLieInTheMultiplexorsRange(float? value, string error)
        {
            // The multiplexor: 4 bits with scale 2 and offset 1, so 1 to 31; value 3 gives 7 and
            // 20 gives 41.
            var multiplexor = new CanFullSignal { Name = "Mux", Identifier = 0x123, Length = 4, Scale = 2, Offset = 1, MultiplexorType = MultiplexorType.Multiplexor };
            var multiplexed = new CanFullSignal { Name = "Gear", Identifier = 0x123, MultiplexorType = MultiplexorType.SignalValue, Multiplexor = value };
            // The fourth constructor argument supplies the multiplexor whose range the multiplexed
            // value is checked against.
            var signal = new CanSignal(CanOrBluetoothSourceType.User, "user.dbc", multiplexed, multiplexor);

            // A null value is reported as not set rather than out of range, and IsMultiplexorValid
            // agrees with the indexer in all three cases.
            Assert.Equal(error == null, signal.IsMultiplexorValid);
            Assert.Equal(error == null ? null : Hd2Resources.ResourceManager.GetString(error), signal[nameof(CanSignal.Multiplexor)]);
        }

        [Fact]
        public void ChangingTheFrameLayoutRevalidatesAndMarksTheSignalChanged()
        {
            CanSignal signal = UserSignal("Speed");
            // Clearing the flag first means HasChanged below reflects only the Length edit.
            signal.ClearHasChanged();
            var raised = new List<string>();
            signal.PropertyChanged += (_, e) => raised.Add(e.PropertyName);

            // The edit goes to the inner definition, not to the CanSignal, yet the signal still
            // raises IsValid and sets HasChanged.
            signal.Signal.Length = 16;

            Assert.Contains(nameof(CanSignal.IsValid), raised);
            Assert.True(signal.HasChanged);
        }

        [Fact]
        public void EditingACloneLeavesTheOriginalUnchanged()
        {
            CanSignal original = UserSignal("Speed");
            original.ClearHasChanged();

            // Renaming the clone's Signal changes neither the original's Name nor its HasChanged
            // flag, so the clone has its own definition.
            var clone = (CanSignal)original.Clone();
            clone.Signal.Name = "Speed2";

            Assert.False(original.HasChanged);
            Assert.Equal("Speed", original.Name);
            Assert.True(clone.HasChanged);
        }

        [Fact]
        public void ElementsDependingOnASignalAreThoseAnswered()
        {
            CanSignal signal = UserSignal("Speed");
            // With no recipient the reply is an empty list, not null, which Assert.Empty needs.
            Assert.Empty(WeakReferenceMessenger.Default.Send(new RequestElementsDependantOnSignalMessage(signal)).DependantElements);

            var element = new object();
            using var canvas = new Answer<RequestElementsDependantOnSignalMessage>(m => m.Reply(new List<object> { element }));
            // The answered list comes back as DependantElements, holding the same element
            // instance.
            Assert.Equal(new[] { element }, WeakReferenceMessenger.Default.Send(new RequestElementsDependantOnSignalMessage(signal)).DependantElements);
        }
    }
}
