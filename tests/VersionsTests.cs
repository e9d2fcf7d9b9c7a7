/*
 * Drives the versions and instance endpoints by calling controller methods directly on a fresh
 * Host built for each test, then checks the returned values, the captured audit lines and the
 * meter measurements. Host resolves both controllers from one scope and adds AuditSink to the
 * logger factory, so every line logged to the "Audit" category during a test can be asserted on.
 * Close, validate and apply start a job, and the job is passed to its matching wait method, whose
 * outcome TestHost.Completed unwraps. The Result helper pulls the "result" tag out of each
 * recorded measurement, and each Host is disposed when its test ends.
 */
using System.Collections.Concurrent;
using System.Diagnostics.Metrics;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Sample;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.Metrics;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Lordetro.Em2s.Configuration.Tests;

/// <summary>
/// Versions and instance endpoints (versions/ and instance/) through the controllers as the host joins them.
/// </summary>
public class VersionsTests
{
    [Fact]
    public void CreateOpensANamedVersionAndAuditsIt()
    {
        using var host = new Host();

        var created = host.Versions.CreateNewVersion("Spring", "Pumps");

        // One tuple comparison checks all three fields at once. The (DateTime?)null cast gives the
        // expected tuple the same element types, and a null EndDate marks the version as still
        // open.
        Assert.Equal(("Spring", "Pumps", (DateTime?)null), (created.Name, created.Description, created.EndDate));
        Assert.Equal(created.Id, host.Versions.GetCurrentVersion()!.Id);
        // Audit lines are expected to carry the event name in brackets and to end with the quoted
        // version name and the action.
        Assert.Contains(host.Audit, l => l.Contains("[ConfigurationVersionCreated]") && l.EndsWith("'Spring' created."));
    }

    [Fact]
    public void ListGivesEveryVersionNewestFirst()
    {
        using var host = new Host();
        host.Versions.CreateNewVersion("A");
        host.Versions.CreateNewVersion("B");

        // B was created after A, so listing newest first puts B ahead of A.
        Assert.Equal(new[] { "B", "A" }, host.Versions.GetVersions().Value!.Select(v => v.Name));
    }

    [Fact]
    public void CreatingAVersionClosesTheOpenOneAndTheCurrentIsTheOpenVersionUntilClosed()
    {
        using var host = new Host();
        Assert.Null(host.Versions.GetCurrentVersion());
        var first = host.Versions.CreateNewVersion("A");

        var second = host.Versions.CreateNewVersion("B");

        // Creating B closes A by giving it an EndDate and links B back to A through PreviousId.
        Assert.Equal(first.Id, second.PreviousId);
        Assert.NotNull(host.Versions.GetVersions().Value!.Single(v => v.Id == first.Id).EndDate);
        Assert.Equal(second.Id, host.Versions.GetCurrentVersion()!.Id);
        Assert.Equal("B", host.Versions.GetCurrentVersion()!.Name);
        // CloseCurrent only starts a job, so the close has finished only after CloseCurrentWaitEnd
        // has waited on it. After that no version is current.
        TestHost.Completed(host.Versions.CloseCurrentWaitEnd(host.Versions.CloseCurrent()));
        Assert.Null(host.Versions.GetCurrentVersion());
    }

    /// <summary>
    /// In the second row the empty name and whitespace description count as not given, so version A
    /// keeps "A" and "first".
    /// </summary>
    [Theory]
    [InlineData("Summer", "Valves", "Summer", "Valves")]
    [InlineData("", " ", "A", "first")]
    public void UpdateChangesOnlyTheGivenNameAndDescription(string name, string description, string expectedName, string expectedDescription)
    {
        using var host = new Host();
        var first = host.Versions.CreateNewVersion("A", "first");
        host.Versions.CreateNewVersion("B", "second");

        host.Versions.UpdateVersion(name, description, first.Id);

        // GetVersions lists newest first, so Reverse puts the list in creation order and the
        // updated version comes first.
        Assert.Equal(new[] { (expectedName, expectedDescription), ("B", "second") }, host.Versions.GetVersions().Value!.Select(v => (v.Name, v.Description)).Reverse());
    }

    [Fact]
    public void UpdateOfAnUnknownVersionThrows()
    {
        using var host = new Host();
        host.Versions.CreateNewVersion("A");

        // Only one version exists, so id 42 matches none and the update throws instead of doing
        // nothing.
        Assert.Throws<InvalidOperationException>(() => host.Versions.UpdateVersion("X", "Y", 42));
    }

    [Fact]
    public void DeleteRemovesTheCurrentVersionAndAuditsIt()
    {
        using var host = new Host();
        host.Versions.CreateNewVersion("A");
        host.Versions.CreateNewVersion("B");

        host.Versions.DeleteCurrentVersion();

        Assert.Equal(new[] { "A" }, host.Versions.GetVersions().Value!.Select(v => v.Name));
        Assert.Contains(host.Audit, l => l.Contains("[ConfigurationVersionDeleted]") && l.EndsWith("'B' deleted."));
        // Creating B had already closed A, so after B is deleted no open version is left, and a
        // second delete throws.
        Assert.Throws<InvalidOperationException>(() => host.Versions.DeleteCurrentVersion());
    }

    [Fact]
    public void OpenLastReopensTheClosedLastVersion()
    {
        using var host = new Host();
        host.Versions.CreateNewVersion("A");
        host.Versions.CreateNewVersion("B");
        TestHost.Completed(host.Versions.CloseCurrentWaitEnd(host.Versions.CloseCurrent()));

        // Only B is closed here, and reopening clears its EndDate so it becomes the current
        // version again.
        var reopened = host.Versions.OpenLastVersion();

        Assert.Equal(("B", (DateTime?)null), (reopened.Name, reopened.EndDate));
        Assert.Equal("B", host.Versions.GetCurrentVersion()!.Name);
    }

    [Fact]
    public void CloseRunsAsAJobWhoseWaitGivesTheResultsAndIsAudited()
    {
        using var host = new Host();
        host.Versions.CreateNewVersion("A");
        // The two stations added after the version opens are the entities that closing validates.
        host.Add(new SampleStation { Name = "S1" }, new SampleStation { Name = "S2" });

        var results = TestHost.Completed(host.Versions.CloseCurrentWaitEnd(host.Versions.CloseCurrent()));

        Assert.Equal((true, true, 2), (results.Succeeded, results.IsValid, results.ValidatedEntitiesCount));
        Assert.NotNull(host.Versions.GetVersions().Value!.Single().EndDate);
        Assert.Contains(host.Audit, l => l.Contains("[ConfigurationVersionClosed]") && l.EndsWith("'A' closed."));
    }

    [Fact]
    public void ValidationResultsComeBackThroughWait()
    {
        using var host = new Host();
        host.Versions.CreateNewVersion("A");
        // The site has no Code, so it fails validation, while the station passes.
        host.Add(new SampleStation { Name = "S1" }, new SampleSite { Name = "No code" });

        var results = TestHost.Completed(host.Versions.ValidateCurrentVersionWaitEnd(host.Versions.ValidateCurrentVersion()));

        Assert.Equal((false, 2), (results.IsValid, results.ValidatedEntitiesCount));
        // EntitiesResults holds only failing entities, yet ValidatedEntitiesCount above still
        // counts both.
        var failed = Assert.Single(results.EntitiesResults);
        Assert.Equal("No code", failed.EntityName);
        Assert.Contains(failed.Errors, e => e.MemberNames.Contains("Code"));
    }

    [Fact]
    public void ModificationStatsCountTheCurrentUsersEntitiesByType()
    {
        using var host = new Host();
        host.Versions.CreateNewVersion("A");
        host.Add(new SampleStation { Name = "S1" }, new SampleStation { Name = "S2" }, new SamplePipe { Name = "P" });

        // The task is blocked on with Result, which is enough here because the call's outcome is
        // read straight away.
        var stats = host.Versions.GetCurrentUserModificationsStats().Result;

        Assert.Equal(3, stats.ModifiedEntitiesCount);
        // Keys are '/'-separated type identifiers, so only the last segment is kept. OrderBy makes
        // the comparison independent of dictionary order.
        Assert.Equal(new[] { ("SamplePipe", 1), ("SampleStation", 2) }, stats.ModificationsByEntityType.OrderBy(p => p.Key).Select(p => (p.Key.Split('/').Last(), p.Value)));
    }

    [Fact]
    public void RunningVersionIsTheAppliedOne()
    {
        using var host = new Host();
        var first = host.Versions.CreateNewVersion("A");
        host.Versions.CreateNewVersion("B");
        // Nothing has been applied yet, so there is no running version even though B is current.
        Assert.Null(host.Instance.GetRunningVersion().Result);

        // Applying A by id makes A the running version while B stays current, and applying also
        // marks A as linked to simulations.
        TestHost.Completed(host.Instance.WaitApplyVersion(host.Instance.ApplyVersion(first.Id)));

        var running = host.Instance.GetRunningVersion().Result;
        Assert.Equal(("A", true), (running.Name, running.IsLinkedToSimulations));
    }

    [Fact]
    public void ApplyRunsAsAJobAndRecordsItsMetric()
    {
        using var host = new Host();
        host.Versions.CreateNewVersion("A");
        host.Add(new SampleStation { Name = "S1" }, new SampleSite { Name = "No code" });
        // Meters made by an IMeterFactory have that factory as their Scope. Matching on this
        // host's factory keeps measurements from other hosts out of the queue.
        var factory = host.Provider.GetRequiredService<IMeterFactory>();
        var measures = new ConcurrentQueue<(string Instrument, string? Result)>();
        using var listener = new MeterListener();
        listener.InstrumentPublished = (i, l) =>
        {
            if (i.Meter.Name == ConfigurationToolInstrumentation.MeterName && i.Meter.Scope == factory)
            {
                l.EnableMeasurementEvents(i);
            }
        };
        // Callbacks are set for both long and double instruments, so the counter and the duration
        // are recorded whatever their numeric type. The queue is concurrent because measurements
        // can arrive from other threads.
        listener.SetMeasurementEventCallback<long>((i, _, tags, _) => measures.Enqueue((i.Name, Result(tags))));
        listener.SetMeasurementEventCallback<double>((i, _, tags, _) => measures.Enqueue((i.Name, Result(tags))));
        listener.Start();

        // Passing null applies the current version A. Its invalid site makes the apply fail, and
        // the failure should show in the result tag of both instruments.
        var results = TestHost.Completed(host.Instance.WaitApplyVersion(host.Instance.ApplyVersion(null)));

        Assert.Equal((false, 2), (results.Succeeded, results.FailuresCount));
        // Ordering by instrument name makes the check independent of which instrument recorded
        // first.
        Assert.Equal(
            new[] { ("em2s.configuration_tool.version_application.duration", "failed"), ("em2s.configuration_tool.version_applications", "failed") },
            measures.Select(m => (m.Instrument, m.Result)).OrderBy(m => m.Instrument));
    }

    [Theory]
    [InlineData("closeCurrent")]
    [InlineData("validateCurrent")]
    [InlineData("applyVersion")]
    public void WaitOnAnUnknownJobAnswersNotFound(string job)
    {
        using var host = new Host();
        // A freshly generated Guid matches no started job, so every wait method must answer
        // NotFound.
        var unknown = new LongRunningJob { Id = Guid.NewGuid() };

        // The default arm handles the "applyVersion" case.
        var result = job switch
        {
            "closeCurrent" => host.Versions.CloseCurrentWaitEnd(unknown).Result,
            "validateCurrent" => host.Versions.ValidateCurrentVersionWaitEnd(unknown).Result,
            _ => host.Instance.WaitApplyVersion(unknown).Result,
        };

        Assert.Equal(ConfigurationResources.OperationNotFound, Assert.IsType<NotFoundObjectResult>(result).Value);
    }

    [Theory]
    [InlineData("", "")]
    [InlineData("null", "NULL")]
    public void AnEmptyOrNullNameIsNamedFromTheHighestId(string name, string description)
    {
        using var host = new Host();
        host.Versions.CreateNewVersion("A");
        host.Versions.CreateNewVersion("B");

        var created = host.Versions.CreateNewVersion(name, description);

        // With two earlier versions, both the empty name and the literal "null" produce "Version
        // 3", and the description comes back null.
        Assert.Equal(("Version 3", (string?)null), (created.Name, created.Description));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(2)]
    public void OnlyAClosedLastVersionReopens(int openVersions)
    {
        using var host = new Host();
        for (var i = 0; i < openVersions; i++)
        {
            // With no arguments, each call creates a version under a generated name.
            host.Versions.CreateNewVersion();
        }

        // With zero versions there is nothing to reopen. With two versions the last one is still
        // open. Both cases give the same message.
        Assert.Equal(ConfigurationResourcesUI.NoClosedVersionFound, Assert.Throws<InvalidOperationException>(() => host.Versions.OpenLastVersion()).Message);
    }

    [Fact]
    public void AVersionLinkedToSimulationsDoesNotReopen()
    {
        using var host = new Host();
        host.Versions.CreateNewVersion("A");
        host.Versions.CreateNewVersion("B");
        // Applying the current version B links it to simulations before it is closed.
        TestHost.Completed(host.Instance.WaitApplyVersion(host.Instance.ApplyVersion(null)));
        TestHost.Completed(host.Versions.CloseCurrentWaitEnd(host.Versions.CloseCurrent()));

        Assert.Equal(ConfigurationResourcesUI.UnableOpenVersionWhichContainsSimulation, Assert.Throws<InvalidOperationException>(() => host.Versions.OpenLastVersion()).Message);
        // The refused reopen leaves B closed, so there is still no current version.
        Assert.Null(host.Versions.GetCurrentVersion());
    }

    /// <summary>
    /// Scans the measurement's tags for the "result" key. It returns null if the key is missing or
    /// its value is not a string.
    /// </summary>
    private static string? Result(ReadOnlySpan<KeyValuePair<string, object?>> tags)
    {
        foreach (var tag in tags)
        {
            if (tag.Key == "result")
            {
                return tag.Value as string;
            }
        }

        return null;
    }

    /// <summary>
    /// The host's provider, one request scope, its versions and instance controllers and the audit lines written.
    /// </summary>
    private sealed class Host : TestScope
    {
        private readonly AuditSink audit = new();

        public Host()
            : base(TestHost.Build())
        {
            // From here on, loggers created from the host's factory send their lines to the sink.
            this.Provider.GetRequiredService<ILoggerFactory>().AddProvider(this.audit);
            this.Versions = this.Get<VersionsController>();
            this.Instance = this.Get<InstanceController>();
        }

        public VersionsController Versions { get; }

        public InstanceController Instance { get; }

        /// <summary>
        /// Exposes the captured lines in the order they were logged.
        /// </summary>
        public IEnumerable<string> Audit => this.audit.Lines;
    }

    /// <summary>
    /// Keeps the lines written to the "Audit" log category.
    /// </summary>
    private sealed class AuditSink : ILoggerProvider, ILogger
    {
        /// <summary>
        /// A concurrent queue lets job code enqueue lines while an assertion enumerates them.
        /// </summary>
        public ConcurrentQueue<string> Lines { get; } = new();

        /// <summary>
        /// Only the "Audit" category is captured. Every other category gets the no-op NullLogger.
        /// </summary>
        public ILogger CreateLogger(string categoryName) => categoryName == "Audit" ? this : Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;

        /// <summary>
        /// Scopes are not tracked, so a null scope is returned.
        /// </summary>
        public IDisposable? BeginScope<TState>(TState state)
            where TState : notnull => null;

        /// <summary>
        /// Every level is enabled, so no audit line is dropped because of its severity.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) => true;

        /// <summary>
        /// The formatter produces the rendered message, which is the text the assertions match with
        /// Contains and EndsWith.
        /// </summary>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter) => this.Lines.Enqueue(formatter(state, exception));

        /// <summary>
        /// The sink holds no resources, so disposing it has nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
