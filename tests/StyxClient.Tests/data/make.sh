#!/bin/bash
# Makes the test data with openssl: a self-signed certificate with its key (cert.cer, key.pfx),
# a signed container of UTF-8 text (utf8.p7s), one of UTF-16 text (utf16.p7s), and that one
# encrypted for the certificate (utf16.p7c).
set -e
cd "$(dirname "$0")"
openssl req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 36500 -subj "/CN=Styx Test Signer/O=Styx"
openssl x509 -in cert.pem -outform DER -out cert.cer
openssl pkcs12 -export -in cert.pem -inkey key.pem -out key.pfx -passout pass: -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
printf 'Привет, контейнер!' > utf8.txt
iconv -f UTF-8 -t UTF-16LE utf8.txt > utf16.txt
for f in utf8 utf16; do
  openssl cms -sign -binary -nodetach -in $f.txt -signer cert.pem -inkey key.pem -outform DER -out $f.p7s
done
openssl cms -encrypt -binary -in utf16.p7s -outform DER -out utf16.p7c -des3 cert.pem
rm key.pem cert.pem utf8.txt utf16.txt
