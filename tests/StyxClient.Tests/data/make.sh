#!/bin/bash
# Makes the test data with openssl: a self-signed certificate with its key (cert.cer, key.pfx),
# a signed container of UTF-8 text (utf8.p7s), one of UTF-16 text (utf16.p7s), that one encrypted
# for the certificate (utf16.p7c) and, by key identifier, for another certificate and the
# certificate (several.p7c), and a signed container that carries a CA certificate besides the
# signer's (withca.p7s).
set -e
cd "$(dirname "$0")"
openssl req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 36500 -subj "/CN=Styx Test Signer/O=Styx"
# DER sorts the other recipient (a shorter key) before the certificate's, and the CA certificate
# (a longer key) after the signer's.
openssl req -x509 -newkey rsa:1024 -nodes -keyout other.key -out other.pem -days 36500 -subj "/CN=Styx Test Other"
openssl req -x509 -newkey rsa:4096 -nodes -keyout ca.key -out ca.pem -days 36500 -subj "/CN=Styx Test CA"
openssl x509 -in cert.pem -outform DER -out cert.cer
openssl pkcs12 -export -in cert.pem -inkey key.pem -out key.pfx -passout pass: -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
printf 'Привет, контейнер!' > utf8.txt
iconv -f UTF-8 -t UTF-16LE utf8.txt > utf16.txt
for f in utf8 utf16; do
  openssl cms -sign -binary -nodetach -in $f.txt -signer cert.pem -inkey key.pem -outform DER -out $f.p7s
done
openssl cms -sign -binary -nodetach -in utf16.txt -signer cert.pem -inkey key.pem -certfile ca.pem -outform DER -out withca.p7s
openssl cms -encrypt -binary -in utf16.p7s -outform DER -out utf16.p7c -des3 cert.pem
openssl cms -encrypt -binary -in utf16.p7s -outform DER -out several.p7c -des3 -keyid other.pem cert.pem
rm key.pem cert.pem other.key other.pem ca.key ca.pem utf8.txt utf16.txt
