#!/usr/bin/env bash
# bash run.sh build | start | test
#   build: builds the module and the host stand-in into out/bin.
#   start: builds, lays the site out in out/site (keeping its database) and serves it on
#          127.0.0.1:$PORT (8080) through fastcgi-mono-server4 ($FASTCGI_PORT, 9000) and nginx.
#   test:  builds, serves a fresh site and database from out/test-site, runs the tests in tests/
#          against it and stops the servers.
set -euo pipefail
cd "$(dirname "$0")"
OUT="$PWD/out"
PORT="${PORT:-8080}"
FASTCGI_PORT="${FASTCGI_PORT:-9000}"

build() {
    dotnet build src/ud_MenuHTML.csproj -c Release -o "$OUT/bin" -nologo -v quiet
}

# layout SITE: the markup at the URLs the code uses, the host's part, the strings and the data.
layout() {
    local site="$1"
    mkdir -p "$site/bin" "$site/MenuHTML/Admin" "$site/App_GlobalResources" "$site/App_Data" "$site/Data/MenuHTMLImages"
    cp "$OUT"/bin/*.dll "$site/bin/"
    cp src/ud_MenuHTML/MenuHTMLModule.ascx "$site/MenuHTML/"
    cp src/ud_MenuHTML/MenuEdit.aspx "$site/MenuHTML/Admin/"
    cp src/WebStore/UI/layout.Master "$site/"
    cp src/Resources/MenuHTMLResource.resx "$site/App_GlobalResources/"
    cp stubs/site/*.aspx stubs/site/web.config "$site/"
    cat src/ud_MenuHTML/Business/tbl_MenuHTML.sql stubs/site/mp_ModuleSettings.sql | sqlite3 "$site/App_Data/site.db"
}

# serve SITE: starts both servers in the background and waits until the site answers.
serve() {
    local site="$1" run="$OUT/run"
    mkdir -p "$run"
    cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_max_body_size 20m;
    client_body_temp_path $run/client_body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    server {
        listen 127.0.0.1:$PORT;
        root $site;
        location / {
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
    MONO_IOMAP=all fastcgi-mono-server4 "/applications=/:$site/" "/socket=tcp:127.0.0.1:$FASTCGI_PORT" > "$run/fastcgi.log" 2>&1 &
    PIDS="$!"
    nginx -c "$run/nginx.conf" -p "$run" -g 'daemon off;' &
    PIDS="$PIDS $!"
    trap 'kill $PIDS 2>/dev/null || true' EXIT
    for _ in $(seq 120); do
        curl -sf -o /dev/null "http://127.0.0.1:$PORT/AccessDenied.aspx" && return 0
        sleep 1
    done
    echo "the site did not answer on 127.0.0.1:$PORT; see $run/" >&2
    return 1
}

case "${1:-build}" in
    build)
        build ;;
    start)
        build
        layout "$OUT/site"
        serve "$OUT/site"
        echo "Module page: http://127.0.0.1:$PORT/Default.aspx?pageid=1&mid=1 (Ctrl-C stops)"
        wait ;;
    test)
        build
        rm -rf "$OUT/test-site"
        layout "$OUT/test-site"
        serve "$OUT/test-site"
        MENUHTML_URL="http://127.0.0.1:$PORT" MENUHTML_DB="$OUT/test-site/App_Data/site.db" \
            dotnet test tests/MenuHTML.Tests.csproj -nologo ;;
    *)
        echo "usage: bash run.sh build|start|test" >&2; exit 2 ;;
esac
