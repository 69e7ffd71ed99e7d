// Stand-in for the CF game API and the FenbeLio platform API: the platform's events: the polls (each an event
// with a poll of questions) and the limited time events, which may carry a live event of the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServerStub
{
    internal partial class Game
    {
        #region Types
        /// <summary>A poll and its event: its questions, each with its responses, and each user's answer.</summary>
        private class PollEvent
        {
            public int Id;
            public string Name;
            public long Start;
            public long End;
            public List<KeyValuePair<string, List<string>>> Questions = new List<KeyValuePair<string, List<string>>>();
            public Dictionary<long, Dictionary<string, int>> Answers = new Dictionary<long, Dictionary<string, int>>();
            public Dictionary<long, long> AnswerTimes = new Dictionary<long, long>();
        }

        /// <summary>A limited time event: its times, and the live event (a GUID of the game's, and the cost row it uses) it carries.</summary>
        private class LimitedEvent
        {
            public int Id;
            public string Name;
            public long Start;
            public long End;
            public string LiveEventGuid;
            public int CostRow = -1;
        }
        #endregion Types

        #region Fields
        private const string PollLanguage = "en";
        private readonly List<PollEvent> m_polls = new List<PollEvent>();
        private readonly List<LimitedEvent> m_limitedEvents = new List<LimitedEvent>();
        private int m_nextEventId = 1;
        #endregion Fields

        private void RegisterEvents()
        {
            On("/poll/v1.2/all", true, GetPolls);
            On("/poll/v1.2/user/vote", true, VotePoll);
            On("/poll/v1.2/results", true, call => call.Answer["results"] = PollResults(OpenedPoll(call), null));
            On("/poll/v1.2/user/status", true, PollUserStatus);
        }

        #region Starting events
        /// <summary>
        /// Runs a poll for that long: its questions, in order, each with its responses. Returns its event's id.
        /// </summary>
        public int StartPoll(string name, long seconds, IEnumerable<KeyValuePair<string, IEnumerable<string>>> questions)
        {
            PollEvent poll = new PollEvent { Id = m_nextEventId++, Name = name ?? string.Empty, Start = Now, End = Now + seconds };
            foreach (KeyValuePair<string, IEnumerable<string>> question in questions)
            {
                poll.Questions.Add(new KeyValuePair<string, List<string>>(question.Key, question.Value.ToList()));
            }
            m_polls.Add(poll);
            return poll.Id;
        }

        /// <summary>
        /// Runs a limited time event for that long, carrying the live event of that GUID (and the cost row it
        /// uses, -1 for the user's own). Returns the event's id.
        /// </summary>
        public int StartLiveEvent(string guid, long seconds, int costRow)
        {
            LimitedEvent limited = new LimitedEvent { Id = m_nextEventId++, Start = Now, End = Now + seconds, LiveEventGuid = guid, CostRow = costRow };
            limited.Name = "LiveEvent_" + limited.Id;
            m_limitedEvents.Add(limited);
            return limited.Id;
        }
        /// <summary>Ends a limited time event now, before its time.</summary>
        public void EndLiveEvent(int id)
        {
            LimitedEvent limited = m_limitedEvents.Find(e => e.Id == id);
            if (limited != null && limited.End > Now)
            {
                limited.End = Now;
            }
        }
        #endregion Starting events

        #region Limited time events
        // The limited time events running now, as the platform writes them:
        // [{id, name, start_time, end_time, data: {live_event: {guid, costRow}}}]
        private List<object> RunningLimitedTimeEvents()
        {
            long now = Now;
            return m_limitedEvents.Where(e => e.Start <= now && now < e.End).Select(e => (object)new Dictionary<string, object>
            {
                { "id", (long)e.Id },
                { "name", e.Name },
                { "start_time", e.Start },
                { "end_time", e.End },
                { "data", new Dictionary<string, object>
                    {
                        { "live_event", new Dictionary<string, object> { { "guid", e.LiveEventGuid }, { "costRow", (long)e.CostRow } } }
                    } }
            }).ToList();
        }
        #endregion Limited time events

        #region Polls
        // {} -> {polls: [{event: {id, name, start_time, end_time, data, meta}, poll: {id, name, data: [question], completion_date}}]},
        // the polls open now; completion_date is when the caller answered, or null
        private void GetPolls(Call call)
        {
            long now = Now;
            call.Answer["polls"] = m_polls.Where(p => p.Start <= now && now < p.End).Select(p =>
            {
                long answered;
                return (object)new Dictionary<string, object>
                {
                    { "event", new Dictionary<string, object>
                        {
                            { "id", (long)p.Id }, { "name", p.Name }, { "start_time", Date(p.Start) }, { "end_time", Date(p.End) },
                            { "data", string.Empty }, { "meta", string.Empty }
                        } },
                    { "poll", new Dictionary<string, object>
                        {
                            { "id", (long)p.Id }, { "name", p.Name }, { "data", p.Questions.Select(q => (object)QuestionData(q)).ToList() },
                            { "completion_date", p.AnswerTimes.TryGetValue(call.Account.Id, out answered) ? Date(answered) : null }
                        } }
                };
            }).ToList();
        }

        // {event_id, response: {question: response index}} -> {results: [question with zero counts]}: once a user,
        // while the poll is open, with a response to each question
        private void VotePoll(Call call)
        {
            PollEvent poll = OpenedPoll(call);
            if (Now >= poll.End)
            {
                throw BadState("the poll has ended");
            }
            if (poll.Answers.ContainsKey(call.Account.Id))
            {
                throw BadState("the poll was already answered");
            }

            IDictionary<string, object> response = Args.GetDictionary(call.Args, "response");
            Dictionary<string, int> answer = new Dictionary<string, int>();
            foreach (KeyValuePair<string, List<string>> question in poll.Questions)
            {
                int choice = Args.GetInt(response, question.Key, -1);
                if (choice < 0 || choice >= question.Value.Count)
                {
                    throw Invalid("no response to the question " + question.Key);
                }
                answer[question.Key] = choice;
            }

            poll.Answers[call.Account.Id] = answer;
            poll.AnswerTimes[call.Account.Id] = Now;
            call.Answer["results"] = PollResults(poll, new Dictionary<string, int>());
        }

        // {event_id, user_id} -> {response: [question with 1 at the user's response]}, empty when not answered
        private void PollUserStatus(Call call)
        {
            PollEvent poll = OpenedPoll(call);
            Dictionary<string, int> answer;
            call.Answer["response"] = poll.Answers.TryGetValue(Args.GetLong(call.Args, "user_id", call.Account.Id), out answer)
                ? PollResults(poll, answer) : new List<object>();
        }

        private PollEvent OpenedPoll(Call call)
        {
            int id = Args.GetInt(call.Args, "event_id", -1);
            PollEvent poll = m_polls.Find(p => p.Id == id);
            if (poll == null || Now < poll.Start)
            {
                throw Invalid("no poll event " + id);
            }
            return poll;
        }

        // The questions with their counts: every answer's (one null), or one answer's (a 1 at its response)
        private static List<object> PollResults(PollEvent poll, Dictionary<string, int> only)
        {
            return poll.Questions.Select(q =>
            {
                Dictionary<string, object> question = QuestionData(q);
                question["results"] = Enumerable.Range(0, q.Value.Count).Select(i => (object)(long)(only != null
                    ? (only.ContainsKey(q.Key) && only[q.Key] == i ? 1 : 0)
                    : poll.Answers.Values.Count(a => a[q.Key] == i))).ToList();
                return (object)question;
            }).ToList();
        }

        // A question: {language, name, responses}
        private static Dictionary<string, object> QuestionData(KeyValuePair<string, List<string>> question)
        {
            return new Dictionary<string, object>
            {
                { "language", PollLanguage }, { "name", question.Key }, { "responses", question.Value.Cast<object>().ToList() }
            };
        }

        private static string Date(long seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }
        #endregion Polls
    }
}
