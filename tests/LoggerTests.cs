/*
 * Tests Logger's log4net output by capturing what reaches the single MemoryAppender in Logger's
 * repository. Events clears that appender, runs the given writes and returns what they logged, so
 * each test sees only its own events. One test checks that a DataTable is dumped as separate
 * header, count, column and row messages; the other checks each write method's logger name, NDC
 * context and exception.
 */
using System;
using System.Data;
using System.Linq;
using GARVEDOR.Frame;
using log4net;
using log4net.Appender;
using log4net.Core;
using Xunit;

namespace GARVEDOR.Frame.Tests
{
    public class LoggerTests
    {
        /// <summary>
        /// App.config의 MemoryAppender에 남은 이벤트
        /// </summary>
        private static LoggingEvent[] Events(Action write)
        {
            // Single throws unless exactly one MemoryAppender is configured in that repository.
            MemoryAppender memory = LogManager.GetRepository(typeof(Logger).Assembly).GetAppenders().OfType<MemoryAppender>().Single();
            memory.Clear();
            write();
            return memory.GetEvents();
        }

        [Fact]
        public void DebugDumpsTableRowByRow()
        {
            DataTable table = new DataTable();
            table.Columns.Add("id");
            table.Columns.Add("name");
            table.Rows.Add(1, "a");
            table.Rows.Add(2, "b");
            Assert.Equal(new[] { "Debug:", "Debug:데이타 테이블 디버깅", "Debug:", "Debug:ROW COUNT : 2", "Debug:COLUMN { id, name }", "Debug:ROW[0] { 1, a }", "Debug:ROW[1] { 2, b }" },
                Events(() => Logger.Debug(table, "log")).Select(e => e.LoggerName + ":" + e.RenderedMessage));
        }

        [Fact]
        public void WritesReachTheirLoggersUnderTheirContext()
        {
            Exception ex = new Exception("failed");
            LoggingEvent[] events = Events(() =>
            {
                Logger.Debug("m");
                Logger.Error("m", ex);
                Logger.TryError("m", ex);
                Logger.Query("key", "m", "log");
                Logger.Warn("m");
            });
            // Warn logs under the Warning context and Query takes its first argument as the
            // context, while the other methods use their own logger name as the context.
            Assert.Equal(new[] { "Debug/Debug/m", "Error/Error/m", "TryError/TryError/m", "Query/key/m", "Warn/Warning/m" },
                events.Select(e => e.LoggerName + "/" + e.LookupProperty("NDC") + "/" + e.RenderedMessage));
            Assert.Same(ex, events[1].ExceptionObject);
            Assert.Same(ex, events[2].ExceptionObject);
        }
    }
}
