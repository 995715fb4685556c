# Shared by scripts/start and scripts/test: builds the module and serves src/ with
# fastcgi-mono-server4 behind nginx on 127.0.0.1.
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"

build() {
  dotnet build "$ROOT/src/Welririx.Billing.csproj" -nologo -v q "$@"
}

# serve PORT RUNDIR: starts the site; the process ids go to RUNDIR/*.pid.
serve() {
  local port="$1" run="$2" fcgi=$(( $1 + 1000 ))
  mkdir -p "$run/tmp"
  sed -e "s#@PORT@#$port#g" -e "s#@FCGI@#$fcgi#g" -e "s#@RUN@#$run#g" -e "s#@ROOT@#$ROOT/src#g" \
    "$ROOT/scripts/nginx.conf" > "$run/nginx.conf"
  fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:$fcgi > "$run/mono.log" 2>&1 &
  echo $! > "$run/mono.pid"
  nginx -c "$run/nginx.conf" -p "$run" > "$run/nginx.log" 2>&1 &
  echo $! > "$run/nginx.pid"
  for _ in $(seq 1 120); do
    if curl -sf -o /dev/null "http://127.0.0.1:$port/Default.aspx"; then return 0; fi
    sleep 1
  done
  echo "the site did not start; see $run/mono.log" >&2
  return 1
}

# unserve RUNDIR: stops what serve started.
unserve() {
  local run="$1" pid
  for pid in "$run/nginx.pid" "$run/mono.pid"; do
    [ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null || true
    rm -f "$pid"
  done
  return 0
}
