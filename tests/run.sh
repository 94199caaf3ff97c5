#!/usr/bin/env bash
# Builds the solution and runs the xunit tests (net48 under Mono); native SQLite is found via LD_LIBRARY_PATH.
set -euo pipefail
cd "$(dirname "$0")/.."
out="$PWD/tests/BelnoZo.Tests/bin/Debug/net48"
dotnet build BelnoZo.sln -nologo -v q
# Mono's System.Messaging (the context menu's queue) runs on a RabbitMQ broker on localhost: start it if it is down.
if ! (echo >/dev/tcp/127.0.0.1/5672) 2>/dev/null; then
  nohup /usr/sbin/rabbitmq-server >/tmp/rabbitmq.log 2>&1 &
  for i in $(seq 60); do (echo >/dev/tcp/127.0.0.1/5672) 2>/dev/null && break; sleep 1; done
fi
export LD_LIBRARY_PATH="$out${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}" MONO_IOMAP=all
# Mono 6.8 can die of a SIGSEGV while making a delegate to a generic class's method ("Test host process crashed");
# a run that crashed, and only such a run, is started again.
for attempt in 1 2 3 4; do
  rc=0; dotnet test tests/BelnoZo.Tests/BelnoZo.Tests.csproj --no-build -nologo 2>&1 | tee /tmp/belnozo-test.log || rc=$?
  grep -q "Test host process crashed" /tmp/belnozo-test.log || exit $rc
  echo "The test host crashed (attempt $attempt); running the tests again."
done
exit 1
