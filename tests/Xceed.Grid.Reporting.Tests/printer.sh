#!/bin/sh
# Sets up the printer the printing tests (print, print preview, PrintDocument-based export) need
# under Mono: CUPS with Debian's cups-pdf as the default queue "PDF". Printed PDFs land in
# /var/spool/cups-pdf/<user>/. Run as root (apt-get, cupsd, lpadmin).
set -e

if ! command -v cupsd >/dev/null 2>&1 || [ ! -e /usr/lib/cups/backend/cups-pdf ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq cups printer-driver-cups-pdf poppler-utils >/dev/null
fi

# One output folder per user, whatever HOME is.
# Every job its own file ("job_<id>-<title>.pdf"; Mono prints all documents as "Untitled").
if [ -f /etc/cups/cups-pdf.conf ]; then
  sed -i 's|^#\?Out .*|Out /var/spool/cups-pdf/${USER}|' /etc/cups/cups-pdf.conf
  sed -i 's|^#\?Label .*|Label 1|' /etc/cups/cups-pdf.conf
fi

running() { lpstat -r 2>/dev/null | grep -q 'is running'; }
if ! running; then
  mkdir -p /run/cups
  cupsd
  for i in 1 2 3 4 5 6 7 8 9 10; do
    running && break
    sleep 1
  done
fi

if ! lpstat -p PDF >/dev/null 2>&1; then
  PPD=$(lpinfo -m 2>/dev/null | grep -i 'cups-pdf' | head -n 1 | cut -d' ' -f1)
  lpadmin -p PDF -v cups-pdf:/ -E -m "${PPD:-lsb/usr/cups-pdf/CUPS-PDF_opt.ppd}"
fi
lpadmin -d PDF
cupsenable PDF >/dev/null 2>&1 || true
cupsaccept PDF >/dev/null 2>&1 || true
lpstat -p PDF -d
