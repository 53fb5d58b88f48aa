/*
 * Runs Program.Main with Console.Error redirected into a string writer, then checks the exit code
 * and the text written for three bad requests. Standard error is restored in finally, so a failing
 * assertion doesn't leave later output going into the writer.
 */
using System;
using System.IO;
using Unity.IL2CPP.Building.BuildMethods;
using Xunit;

namespace Unity.IL2CPP.Building.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void BadRequestsReachTheUserAsMessagesAndNonZeroExits()
        {
            var error = new StringWriter();
            var previousError = Console.Error;
            Console.SetError(error);
            try
            {
                // Linux matches no platform, so the usage text is printed and the exit code is 2.
                Assert.Equal(2, Program.Main(new[] { "--platform=Linux", "--architecture=x64" }));
                // Android parses but lacks --runtime and the source folders, so it also exits with
                // 2.
                Assert.Equal(2, Program.Main(new[] { "--platform=Android", "--architecture=ARMv7" }));
                // Tizen refuses x64 with NotSupportedException, which Main catches and reports
                // with exit code 1.
                Assert.Equal(1, Program.Main(new[] { "--platform=Tizen", "--architecture=x64" }));
            }
            finally
            {
                Console.SetError(previousError);
            }

            Assert.StartsWith("usage: ", error.ToString());
            // WriteLine ends the message with the platform's newline, which the expected text has
            // to include.
            Assert.EndsWith("Tizen doesn't support 64-bit architecture." + Environment.NewLine, error.ToString());
        }
    }
}
