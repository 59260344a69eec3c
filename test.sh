#!/usr/bin/env bash
# One test a job of Main, run as a user runs it: in a terminal (for Console.ReadKey), in a new folder.
cd "$(dirname "$0")" && dotnet build -nologo -v q || exit 1
program=$PWD/bin/Debug/net10.0/CRUD_CodeFirst.dll
cd "$(mktemp -d)"
run() { echo | script -qec "dotnet $program" /dev/null | sed 's/\x1b\[[0-9;?]*[a-zA-Z]//g; s/\x1b[=>]//g; s/\r//g'; }
passed=0 failed=0
check() { if "${@:2}"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; fi; }
today=$(date +%d/%m/%Y)

output=$(run)
check "adds ten authors" [ "$(grep ^AuthorId= <<<"$output" | cut -d' ' -f1-3)" = "$(for i in {0..9}; do echo "AuthorId=$((i + 1)) AuthorName=Author$i BookTitle=Book$i"; done)" ]
check "lists them with dd/MM/yyyy dates" grep -qx "AuthorId=1 AuthorName=Author0 BookTitle=Book0 PublicationDate=$today" <<<"$output"

output=$(run)
check "updates author 5" grep -qx "AuthorId=5 AuthorName=Quillfield Crew BookTitle=CRUD using Code First Approach PublicationDate=$today" <<<"$output"
check "deletes author 7" [ -z "$(grep "^AuthorId=7 " <<<"$output")" ]
check "keeps the database: nineteen rows, 11 to 20 added" [ "$(grep -o '^AuthorId=[0-9]*' <<<"$output" | cut -d= -f2)" = "$(seq 20 | grep -vx 7)" ]

python3 -c "import sqlite3; db = sqlite3.connect('Authors.db'); db.execute('DELETE FROM Authors WHERE AuthorID = 5'); db.commit()"
output=$(run)
check "updating a missing author 5 throws" grep -q DbUpdateConcurrencyException <<<"$output"

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
